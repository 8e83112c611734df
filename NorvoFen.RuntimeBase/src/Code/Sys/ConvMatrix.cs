/*
 * Holds nine weights for the cells of a 3x3 grid plus Factor and Offset. By default only the
 * centre Pixel and Factor are 1.
 */
namespace NorvoFen.RuntimeBase.Code.Sys {
	public class ConvMatrix {
		public int TopLeft;
		public int TopMid;
		public int TopRight;
		public int MidLeft;
		public int Pixel = 1;
		public int MidRight;
		public int BottomLeft;
		public int BottomMid;
		public int BottomRight;
		public int Factor = 1;
		public int Offset;

		/// <summary>
		/// Sets all nine cells, the centre included, to one value; Factor and Offset are left
		/// unchanged.
		/// </summary>
		public void SetAll(int nVal) 
		{
			TopLeft = TopMid = TopRight = MidLeft = Pixel = MidRight = BottomLeft = BottomMid = BottomRight = nVal;
		}
	}
}
