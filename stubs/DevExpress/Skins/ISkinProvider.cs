// Stand-in for DevExpress.Skins.ISkinProvider: names the skin that painters look up.
namespace DevExpress.Skins
{
    public interface ISkinProvider
    {
        string SkinName { get; }
    }
}
