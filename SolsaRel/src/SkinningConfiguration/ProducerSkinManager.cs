using System.Drawing;

namespace SolsaRel.SkinningConfiguration
{
    /// <summary>
    /// Holds the program's one skin: the current skin's dialog colours and the fonts common to all
    /// skins. SkinHelper reads its dialog colours and fonts from here.
    /// </summary>
    public class ProducerSkinManager
    {
        private static readonly ProducerSkinManager _instance = new ProducerSkinManager();

        public static ProducerSkinManager Instance
        {
            get { return _instance; }
        }

        public ProducerSkin CurrentSkin { get; } = new ProducerSkin();

        public ProducerSkinCommon Common { get; } = new ProducerSkinCommon();
    }

    public class ProducerSkin
    {
        public DialogElementAppearanceInfos DialogElementAppearanceInfos { get; } = new DialogElementAppearanceInfos();
    }

    public class DialogElementAppearanceInfos
    {
        public Color DialogBackgroundColor { get; set; } = Color.FromArgb(255, 255, 255);
        public Color DialogElementTextColor { get; set; } = Color.FromArgb(51, 51, 51);
        public Color LinkColor { get; set; } = Color.FromArgb(0, 102, 204);
    }

    public class ProducerSkinCommon
    {
        private const string FontFamilyName = "Segoe UI";

        public Font DialogNormalControlFont { get; set; } = new Font(FontFamilyName, 9F);
        public Font DialogNormalControlBoldFont { get; set; } = new Font(FontFamilyName, 9F, FontStyle.Bold);
        public Font DialogSmallControlFont { get; set; } = new Font(FontFamilyName, 8F);
        public Font DialogSmallControlBoldFont { get; set; } = new Font(FontFamilyName, 8F, FontStyle.Bold);
        public Font DialogLargeControlFont { get; set; } = new Font(FontFamilyName, 12F);
        public Font DialogButtonFont { get; set; } = new Font(FontFamilyName, 9F);
    }
}
