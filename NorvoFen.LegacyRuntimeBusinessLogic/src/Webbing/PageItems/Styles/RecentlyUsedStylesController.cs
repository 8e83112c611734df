namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles
{
    /// <summary>
    /// This might be an enhancement later.
    /// </summary>
    public class RecentlyUsedStylesController
    {
        public void Remember(string styleName)
        {

        }

        public void ForgetAll()
        {

        }

        public string[] GetAll()
        {
            return null;
        }
    } 
}
