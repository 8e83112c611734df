using System.Drawing;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.NotifyBar
{
    /// <summary>
    /// Success bars are green, all others grey; each kind has its own icon.
    /// </summary>
    internal static class ContextInfoDefaults
    {
        public static ContextInfo GetContextInfo(NotifyBarIcon icon)
        {
            var success = icon == NotifyBarIcon.Success;
            return new ContextInfo
            {
                Icon = getIcon(icon),
                IconColor = success ? Color.White : SkinHelper.IconNormalColor,
                BackgroundImage = success
                    ? SkinningResources.notify_bar_hintergrund_green
                    : SkinningResources.notify_bar_hintergrund_grau,
                TextColor = success ? Color.White : Color.Black,
                LinkColor = success ? Color.White : Color.FromArgb(0, 102, 204),
                CloseColor = success ? Color.White : SkinHelper.IconNormalColor
            };
        }

        private static Image getIcon(NotifyBarIcon icon)
        {
            switch (icon)
            {
                case NotifyBarIcon.Success:
                    return SkinningResources.notify_bar_check;
                case NotifyBarIcon.Warning:
                    return SkinningResources.exclamation;
                case NotifyBarIcon.Error:
                    return SkinningResources.cross_circle;
                case NotifyBarIcon.Question:
                    return SkinningResources.question;
                default:
                    return SkinningResources.notify_bar_information;
            }
        }
    }
}
