using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;


namespace SolsaRel.General.TextMeasurement {
	/// <summary>
	/// Measurement input; Text and Font are required, plus MaxWidth and either Control or Graphics.
	/// </summary>
	public sealed class MeasureTextInformation {

		public string Text { get; set; }

		public Font Font { get; set; }

      /// <summary>
      /// Either Control or Graphics must be set; Graphics wins if both are.
      /// </summary>
      public Control Control { get; set; }

		public Graphics Graphics { get; set; }

		public StringFormat Format { get; set; }

      /// <summary>
      /// Required by the measurement; a null value makes it throw.
      /// </summary>
      public int? MaxWidth { get; set; }

      /// <summary>
      /// When set, the result also reports whether text was cropped.
      /// </summary>
      public int? MaxHeight { get; set; }

      /// <summary>
      /// Whether the text holds the label's HTML tags (017's progress forms pass their label's setting).
      /// </summary>
      public bool AllowHtmlString { get; set; }
 	}


}
