/*
 * Splits a CSS value list on one separator into trimmed, non-empty parts.
 */
using System;
using NorvoFen.CommonInterfaces;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using static NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage.CssBackgroundImageSelectModelExtensions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBase.Sys;
using ZetaShortPaths;
using System.Web;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage
{
    public static class CssBackgroundImageHelper
    {
        public static string[] Split(string css, char separator)
        {
            // Null, empty or whitespace-only input gives an empty array, never null.
            if (string.IsNullOrWhiteSpace(css))
            {
                return Array.Empty<string>();
            }
            else
            {
                // The outer text is trimmed first, then split, then each part is trimmed. For "
                // red ; ;blue " with ';', the split gives "red ", " " and "blue", and trimming
                // gives "red", "" and "blue". A whitespace-only part is not removed by
                // RemoveEmptyEntries, so it comes out as an empty string.
                return css.Trim().Split(separator, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray();
            }
        }
    }
}
