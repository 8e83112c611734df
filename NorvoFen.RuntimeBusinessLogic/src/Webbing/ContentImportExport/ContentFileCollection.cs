/*
 * Named list type for ContentFile items. It is filled and sorted by
 * ContentController.GetAllContentFiles and adds nothing beyond List.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ContentImportExport
{
    public class ContentFileCollection : List<ContentFile>
    {
        public ContentFileCollection()
        {

        }
    }
}
