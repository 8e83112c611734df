using System.Drawing;

namespace SolsaRel.Specialized.NewWebsiteWizard
{
    /// <summary>
    /// The step icons of the wizard header (steps 1 to 4). The images are not in the repository:
    /// each is a blank 40 by 40 placeholder.
    /// </summary>
    internal static class NewWebsiteWizardResourcesHolder
    {
        public static readonly Image Pos1 = new Bitmap(40, 40);
        public static readonly Image Pos2 = new Bitmap(40, 40);
        public static readonly Image Pos3 = new Bitmap(40, 40);
        public static readonly Image Pos4 = new Bitmap(40, 40);
    }
}
