// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Gfx.CssColor, a color's alpha, red, green and blue bytes.
namespace Alba.CsCss.Gfx
{
    public struct CssColor
    {
        public CssColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
    }
}
