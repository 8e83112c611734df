// Stand-in for the maker's Ralvenor.VoyagerLibrary: how WinFormsPersistanceHelper.RestoreState sizes a form.
namespace Ralvenor.VoyagerLibrary.WinForms.Persistance
{
    public class RestoreInformation
    {
        /// <summary>When above 0, the form gets this percentage of the screen's working area (when nothing was saved).</summary>
        public int SuggestZoomPercent { get; set; }

        /// <summary>Keep the form's width/height ratio when zooming.</summary>
        public bool RespectWindowRatio { get; set; } = true;
    }
}
