/*
 * Holds what TemplateHtmlFileHelper parsed for one template file; IsDefault and TemplateName are
 * derived from the file name.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template
{
	public class TemplateHtmlFileInfo
	{
        public String EndUserName { get; set; }
        
        public String Description { get; set; }
        /// <summary>
        /// True when there is no path, the name is empty, or the name without extension is
        /// "default" ignoring case, such as "Default.html".
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return TemplateHtmlFilePath == null 
                    || String.IsNullOrEmpty(TemplateHtmlFilePath.Name)
                    || String.Equals(ZlpPathHelper.GetFileNameWithoutExtension(TemplateHtmlFilePath.Name), 
                    "default", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        public ZlpFileInfo TemplateHtmlFilePath { get; set; }
        public ZlpFileInfo ImageFilePath { get; set; }

        /// <summary>
        /// Stays 0 unless the Image value did not name an existing file.
        /// </summary>
        public Int32 StockImageNumber { get; set; }

        /// <summary>
        /// Null for the default template; otherwise the file name without extension, so "news.html"
        /// gives "news".
        /// </summary>
        public String TemplateName
        {
            get
            {
                if (!IsDefault)
                {
                    return ZlpPathHelper.GetFileNameWithoutExtension(TemplateHtmlFilePath.Name);
                }
                else
                {
                    return null;
                }
            }
        }
        public int OrderPosition { get; set; }
	}
}
