/*
 * Describes one RSS feed: the scope and source pages, the feed file's URL and path, and the feed's
 * name and URL. The setters are internal, so only code in this assembly fills the values and
 * outside callers just read them; ComVisible exposes the type to COM clients.
 */
#region using

using System.IO;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;

#endregion using


namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss {
	[ComVisible(true)]
	public class RssFeedInformation {

		//
		// PUBLIC
		#region --- P U B L I C  ------------------------------------------------------

		public WebPage ScopePage {
			get;
			internal set;
		}

		public WebPage PageFrom {
			get;
			internal set;
		}

		public string RssFileUrl {
			get;
			internal set;
		}

		public FileInfo RssFilePath {
			get;
			internal set;
		}

		public string RssFeedName {
			get;
			internal set;
		}

		public string RssFeedUrl {
			get;
			internal set;
		}

		#endregion --- P U B L I C  ---------------------------------------------------

	}
}
