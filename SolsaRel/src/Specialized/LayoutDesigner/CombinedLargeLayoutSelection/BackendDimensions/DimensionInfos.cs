using System.Drawing;

using SolsaRel.Skinning;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions {
    /// <summary>
    /// Outer height is 8 + FontHeight + 2 + frame height + 8 + 17, which equals FontHeight + frame
    /// height + 35.
    /// </summary>
    internal static class DimensionInfos {
        /// <summary>
        /// Abstand zwischen Text- und Layoutgrafik (vertikal).
        /// </summary>
        public const int DistanceTextToLayoutY = 2;

        /// <summary>
        /// Abstand der einzelnen Layouts untereinander innerhalb des CombinedControls.
        /// </summary>
		public const int OneLayoutBlockDistanceX = 4;

        /// <summary>
		/// Abstand oben innerhalb des äußeren Controls.
        /// </summary>
		private const int PaddingTopInOuterControl = 8;

        /// <summary>
		/// Abstand unten innernalb des äußeren Controls.
        /// </summary>
        private const int PaddingBottomInOuterControl = 8;

        /// <summary>
        /// Abstand oben innerhalb des inneres (!) Controls.
        /// </summary>
        public const int InnerControlPaddingTop = 0;

        /// <summary>
        /// Abstand links innerhalb des inneres (!) Controls.
        /// </summary>
        public const int InnerControlPaddingLeft = 8;

        /// <summary>
        /// Abstand rechts innerhalb des inneres (!) Controls.
        /// </summary>
        public const int InnerControlPaddingRight = 0;      // nicht tatsächlich gewünscht.

		/// <summary>
		/// Hier sind die Handles für den Größenänderung zu sehen.
		/// Durch notwendige Berechnungsanpassungen wird hier aber zusätzlich der RightPadding 'gesetzt'.
		/// </summary>
		public const int InnerControlRealPaddingRight = 8;

        public const int ScrollbarHeight = 17;      // Muss Height sein, weil Dimension am Control (Designtimeseitig) fest war.

		/// <summary>
		/// Static initializers run in textual order, so each derived field below must stay after
		/// the fields it reads. Moved above them, it would read null or 0.
		/// </summary>
		public static readonly Font Font = SkinHelper.DialogSmallControlFont;

		public static readonly Font FontBold = SkinHelper.DialogSmallControlBoldFont;

		public static readonly Color TextColor = SkinHelper.DialogElementTextColor;

        /// <summary>
        /// Read once when the class is first used, so later changes to the skin font are not picked
        /// up.
        /// </summary>
        public static readonly int FontHeight = Font.Height;

        /// <summary>
        /// Item width is the normal frame's width. The step between items adds
        /// OneLayoutBlockDistanceX, and both hit testing and start positions use that step.
        /// </summary>
        public static readonly int OneLayoutBlockWidth = ImageInfos.LayoutRahmenWidth;

        /// <summary>
        /// Diese Höhe ist nicht Images.Height; sondern hier wird Height für die
        /// LayoutInhalte angegenen (ImageHeight + TextHeight + DistanceY).
        /// </summary>
        public static readonly int CoreGlobalInnerControlHeight = FontHeight + DistanceTextToLayoutY + ImageInfos.LayoutRahmenHeight;

		/// <summary>
		/// Höhe des äußeren Controls.
		/// Diese ergibt sich aus den Paddings zusätzlich zur Innnerhöhe, weil das innere Control ab 0;0 gezeichnet wird.
        /// </summary>
        public static readonly int OuterControlTotalHeight = PaddingTopInOuterControl + CoreGlobalInnerControlHeight + PaddingBottomInOuterControl + ScrollbarHeight;
	}
}
