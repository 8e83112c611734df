using System.Collections;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Templates;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Represents a list of <see cref="WebArticle"/> instances.
	/// </summary>
	/// <remarks>
	/// This collection only contains instances of type <see cref="WebArticle"/>, thus accessing an item of this
	/// collection is as easy as accessing an item in a <see cref="WebArticle"/> array.
	/// As the actual type of all of the items inside is <see cref="WebArticle"/> you can also simply cast
	/// the whole collection to <see cref="WebArticle"/>[].
	/// </remarks>
    [ComVisible(true)]
	public class WebArticleCollection : ArrayList
	{
        #region Constructors
		/// <summary>
		/// Initializes a new empty instance of the <see cref="WebArticleCollection"/> class.
		/// </summary>
		public WebArticleCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WebArticleCollection"/> class and populates
		/// it with the specified collection.
		/// </summary>
		public WebArticleCollection(ICollection collection)
			: base (collection)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="WebArticleCollection"/> class with the e
		/// specified capacity.
		/// </summary>
		/// <param name="capacity">The initial capacity of the collection.</param>
        public WebArticleCollection(int capacity)
            : base(capacity)
        {
        }
        #endregion

        #region Properties and Methods

        #region GetItem
        /// <summary>
        /// Returns a indexed object of the <see cref="WebArticle"/> collection.
        /// </summary>
        /// <param name="index">The index of the <see cref="WebArticle"/> to return.</param>
        /// <returns>The <see cref="WebArticle"/> instance with the specified index.</returns>
        /// <seealso cref="Indexer"/>
        public WebArticle GetItem(int index)
        {
            // Items that are not WebArticle come back as null rather than throwing.
            return this[index];
        }
        #endregion

        #region Indexer
        /// <summary>
        /// Gets or sets an object of the <see cref="WebArticle"/> index collection.
        /// </summary>
        /// <param name="index">The index of the <see cref="WebArticle"/> to get.</param>
        /// <value>The <see cref="WebArticle"/> instance with the specified index.</value>
        /// <seealso cref="GetItem"/>
        public new WebArticle this[int index]
        {
            // The "as" cast returns null for any item of another type added through the untyped
            // ArrayList methods.
            get { return base[index] as WebArticle; }
            // The setter only accepts WebArticle, but base methods such as Add still take any
            // object.
            set { base[index] = value; }
        }
        #endregion

        #endregion
    }
}
