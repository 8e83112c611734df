
/*
 * Remember and ForgetAll do nothing, and GetAll returns null, so callers must handle a null array.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Styles
{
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
