// Stand-in for DevExpress.Skins.Skin: a named set of skin elements; a missing element is an empty one.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Skins
{
    public class Skin
    {
        private readonly Dictionary<string, SkinElement> _elements = new Dictionary<string, SkinElement>();

        public Skin(string name) { Name = name; }

        public string Name { get; }
        public SkinColors Colors { get; } = new SkinColors();
        public SkinProperties Properties { get; } = new SkinProperties();

        public SkinElement this[string name]
        {
            get
            {
                name = name ?? string.Empty;
                if (!_elements.TryGetValue(name, out var e)) _elements[name] = e = new SkinElement(this, name);
                return e;
            }
        }

        public Color GetSystemColor(Color color) => color;
    }

    public class SkinColors
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public Color this[string name] { get => _colors.TryGetValue(name, out var c) ? c : Color.Empty; set => _colors[name] = value; }
        public Color GetColor(string name) => this[name];
        public Color GetColor(string name, Color defaultColor) => _colors.TryGetValue(name, out var c) ? c : defaultColor;
    }

    public class SkinProperties
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public object this[string name] { get => _values.TryGetValue(name, out var v) ? v : null; set => _values[name] = value; }
        public int GetInteger(string name) => this[name] is int i ? i : 0;
        public bool GetBoolean(string name) => this[name] is bool b && b;
        public Color GetColor(string name) => this[name] is Color c ? c : Color.Empty;
        public bool ContainsProperty(string name) => _values.ContainsKey(name);
    }

    /// <summary>The static skin lookups of each product area; every one hands out the provider's skin.</summary>
    public static class SkinLookup
    {
        private static readonly Dictionary<string, Skin> Skins = new Dictionary<string, Skin>();

        public static Skin GetSkin(string area, ISkinProvider provider)
        {
            var key = area + "/" + (provider?.SkinName ?? string.Empty);
            lock (Skins)
            {
                if (!Skins.TryGetValue(key, out var s)) Skins[key] = s = new Skin(provider?.SkinName ?? string.Empty);
                return s;
            }
        }
    }
}
