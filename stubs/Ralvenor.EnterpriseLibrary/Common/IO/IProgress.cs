// Stand-in for the maker's Ralvenor.EnterpriseLibrary (IProgress): marks objects that show the progress of long operations.
namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    public interface IProgress
    {
        void OnProgress(object sender, System.EventArgs e);
    }
}
