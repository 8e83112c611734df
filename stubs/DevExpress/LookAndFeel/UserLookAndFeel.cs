// Stand-in for DevExpress.LookAndFeel.UserLookAndFeel: the skin provider of a control; one Default for the program.
using System;
using System.Drawing;
using DevExpress.Skins;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

    public class UserLookAndFeel : ISkinProvider, IDisposable
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel(null);

        public UserLookAndFeel(object owner) { Owner = owner; }

        public object Owner { get; }
        public event EventHandler StyleChanged;

        private string _skinName = "Plain";
        public virtual string SkinName { get => UseDefaultLookAndFeel && this != Default ? Default.SkinName : _skinName; set { _skinName = value; OnStyleChanged(); } }
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        public UserLookAndFeel ActiveLookAndFeel => UseDefaultLookAndFeel && this != Default ? Default : this;
        public string ActiveSkinName => ActiveLookAndFeel.SkinName;
        public LookAndFeelStyle ActiveStyle => ActiveLookAndFeel.Style;

        public void SetSkinStyle(string skinName) { Style = LookAndFeelStyle.Skin; UseDefaultLookAndFeel = false; SkinName = skinName; }
        public void Assign(UserLookAndFeel source) { _skinName = source._skinName; Style = source.Style; UseDefaultLookAndFeel = source.UseDefaultLookAndFeel; }
        protected virtual void OnStyleChanged() => StyleChanged?.Invoke(this, EventArgs.Empty);
        public void Dispose() { }
    }

    public static class LookAndFeelHelper
    {
        public static Color GetSystemColor(ISkinProvider provider, Color color) => color;
    }
}
