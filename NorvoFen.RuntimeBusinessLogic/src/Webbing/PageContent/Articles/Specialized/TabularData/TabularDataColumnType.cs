/*
 * Column kinds for tabular data. Each Description holds a German display label for that kind.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

public enum TabularDataColumnType
{
   [Description( "Text" )]
   Text,

   [Description( "Zahl" )]
   Numeric,

   [Description( "Liste" )]
   List,

   [Description( "Datum" )]
   Date,

   [Description( "HTML-Editor" )]
   Wysiwyg
}
