/*
 * Holds the fixed names an upgrade step uses to find old header content. These are the area and
 * article style both named "Header", that style's text field and its image field "Bild", three
 * header attributes, and two German editing-prompt texts paired by name with the title and text
 * attributes. HeaderLocation names the three places such content can come from.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.UserItems;
using NorvoFen.RuntimeBusinessLogic.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
    /// <summary>
    /// Where an old header was found: in an article, in an attribute, or in the layout.
    /// </summary>
    enum HeaderLocation
    {
        Article,
        Attribute,
        Layout,
    }

    internal static class HeaderDimensions
    {
        internal const string OldAreaName = "Header";
        internal const string OldArticleStyle = "Header";
        internal const string OldArticleStyleFieldText = "Text";
        internal const string OldArticleStyleFieldImage = "Bild";

        internal const string OldAttributeHeaderImage = "header_image";
        internal const string OldAttributeHeaderTitle = "header_title";
        internal const string OldAttributeHeaderText = "header_text";
        internal const string OldAttributeHeaderTitleIgnoreText = "Inhalte bearbeiten";
        internal const string OldAttributeHeaderTextIgnoreText = "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".";
    }
}
