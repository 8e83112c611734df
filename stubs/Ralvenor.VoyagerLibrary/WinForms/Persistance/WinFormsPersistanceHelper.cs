// Stand-in for the maker's Ralvenor.VoyagerLibrary: saves and restores a form's position, size and state in a pair storage.
namespace Ralvenor.VoyagerLibrary.WinForms.Persistance
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Tools.Storage;

    public static class WinFormsPersistanceHelper
    {
        private static string key(Form form, string what) => $"WinForms.{form.Name}.{what}";

        public static void SaveState(IPersistentPairStorage storage, Form form)
        {
            if (storage == null || form == null) return;
            var bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            storage.PersistValue(key(form, "Left"), bounds.Left);
            storage.PersistValue(key(form, "Top"), bounds.Top);
            storage.PersistValue(key(form, "Width"), bounds.Width);
            storage.PersistValue(key(form, "Height"), bounds.Height);
            storage.PersistValue(key(form, "State"), form.WindowState == FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal);
        }

        public static void RestoreState(IPersistentPairStorage storage, Form form) => RestoreState(storage, form, null);

        /// <summary>Restores what SaveState stored; a form that was never saved is sized as the information suggests.</summary>
        public static void RestoreState(IPersistentPairStorage storage, Form form, RestoreInformation information)
        {
            if (storage == null || form == null) return;
            var width = ConvertHelper.ToInt32(storage.RetrieveValue(key(form, "Width")));
            var height = ConvertHelper.ToInt32(storage.RetrieveValue(key(form, "Height")));
            var area = Screen.FromControl(form).WorkingArea;
            if (width > 0 && height > 0)
            {
                var bounds = new Rectangle(
                    ConvertHelper.ToInt32(storage.RetrieveValue(key(form, "Left")), form.Left),
                    ConvertHelper.ToInt32(storage.RetrieveValue(key(form, "Top")), form.Top),
                    Math.Min(width, area.Width),
                    Math.Min(height, area.Height));
                if (area.IntersectsWith(bounds))
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Bounds = bounds;
                }
                else
                {
                    form.Size = bounds.Size;
                }
                form.WindowState = ConvertHelper.ToEnum(storage.RetrieveValue(key(form, "State")), FormWindowState.Normal);
            }
            else if (information != null && information.SuggestZoomPercent > 0)
            {
                var w = area.Width * information.SuggestZoomPercent / 100;
                var h = area.Height * information.SuggestZoomPercent / 100;
                if (information.RespectWindowRatio && form.Width > 0 && form.Height > 0)
                {
                    h = Math.Min(h, w * form.Height / form.Width);
                    w = Math.Min(w, h * form.Width / form.Height);
                }
                form.Size = new Size(w, h);
            }
        }
    }
}
