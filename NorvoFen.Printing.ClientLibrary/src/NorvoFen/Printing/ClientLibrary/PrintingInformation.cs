namespace NorvoFen.Printing.ClientLibrary
{
	public class PrintingInformation
	{
		/// <summary>
		/// Defaults apply when the caller sets nothing: print media, page numbers on, 40 left/right
		/// and 25 top/bottom margins.
		/// </summary>
		public PrintingInformation()
		{
			this.MediaType = "print";
			this.PrintFooterPageNumbers = true;
			this.MarginLeft = 40.0F;
			this.MarginRight = 40.0F;
			this.MarginTop = 25.0F;
			this.MarginBottom = 25.0F;
		}
		/// <summary>
		/// Must hold garbetor.exe; the print call throws before doing anything else when it is
		/// missing.
		/// </summary>
		public string ExecutableFolderPath { get; set; }
		public string[] Urls { get; set; }
		public string MediaType { get; set; }
		public string HeaderTitle { get; set; }
		public bool PrintFooterPageNumbers { get; set; }
		public float MarginLeft { get; set; }
		public float MarginRight { get; set; }
		public float MarginTop { get; set; }
		public float MarginBottom { get; set; }
		public string LogFolderLocation { get; set; }
	}
}
