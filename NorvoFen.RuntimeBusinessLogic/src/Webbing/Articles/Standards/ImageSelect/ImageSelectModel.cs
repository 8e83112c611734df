/*
 * Holds the object ID of the chosen image asset as a string.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Standards.ImageSelect
{
    public class ImageSelectModel
    {
        #region AutoProperties (1) 

        public string ImageObjectID { get; set; }

        #endregion AutoProperties 
    }
}
