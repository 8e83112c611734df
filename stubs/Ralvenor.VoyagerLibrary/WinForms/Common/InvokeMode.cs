// Stand-in for the maker's Ralvenor.VoyagerLibrary: whether FormHelper.InvokeOnUiThread waits for the action.
namespace Ralvenor.VoyagerLibrary.WinForms.Common
{
    public enum InvokeMode
    {
        Invoke,
        BeginInvoke
    }
}
