using System.Drawing;
using System.Windows.Forms;

using SolsaRel.Skinning;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions {
    /// <summary>
    /// All sizes come from the normal frame X26 alone; the selected and hover frames get no size of
    /// their own.
    /// </summary>
    internal static class ImageInfos {
		/// <summary>
		/// Die CombinedLayoutImages; also Rahmen.
		/// </summary>
	    public static readonly Padding LayoutInhaltPadding = new Padding(5, 5, 5, 5);		// Vom Designer.

		/// <summary>
		/// Normaler Rahmen.
		/// </summary>
		public static readonly Image LayoutRahmen = SkinningResourcesHolder.X26;

		/// <summary>
		/// Selektierter Rahmen.
		/// </summary>
		public static readonly Image LayoutRahmenSelektiert = SkinningResourcesHolder.X27;

		/// <summary>
		/// Hover-Rahmen.
		/// </summary>
		public static readonly Image LayoutRahmenHover = SkinningResourcesHolder.X28;

		/// <summary>
		/// Selektiert-Hover-Rahmen.
		/// </summary>
		public static readonly Image LayoutRahmenSelektiertHover = SkinningResourcesHolder.X29;

		/// <summary>
		/// Größe des Inhalts einer <see cref="LayoutInhaltPadding"/> innerhalb des Images
		/// </summary>
		public static readonly Size LayoutInhaltSize = new Size(SkinningResourcesHolder.X26.Width - LayoutInhaltPadding.Horizontal, SkinningResourcesHolder.X26.Height - LayoutInhaltPadding.Vertical);

		/// <summary>
		/// Width and height include the 5-pixel padding on each side, so the content area is 10
		/// smaller each way: a 100×80 frame gives 90×70.
		/// </summary>
		public static readonly int LayoutRahmenWidth = SkinningResourcesHolder.X26.Width;

		public static readonly int LayoutRahmenHeight = SkinningResourcesHolder.X26.Height;
	}
}
