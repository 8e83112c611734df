/*
 * Kinds of deleted items, each tagged with a German display label through the
 * System.ComponentModel Description attribute; the values run 0 to 6 without gaps.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models
{
    public enum DeletedItemType
    {
        [Description("Artikel")]
        Article = 0,

        [Description("Reihe")]
        Paragraph = 1,

        [Description("Spalte")]
        Column = 2,

        [Description("Container")]
        Container = 3,

        [Description("Seite")]
        Page = 4,

        /// <summary>
        /// The two asset kinds follow the page-structure kinds with consecutive values 5 and 6.
        /// </summary>
        [Description("Bild")] 
        ImageAsset = 5,

        [Description("Datei")] 
        FileAsset = 6
    }
}
