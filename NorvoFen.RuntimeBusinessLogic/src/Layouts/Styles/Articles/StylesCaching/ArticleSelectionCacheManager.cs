/*
 * Builds and holds, for one web project, sorted arrays of article styles (with and without
 * deprecated ones), their root categories and the child categories derived from them, and answers
 * the selection dialog's lookups from these arrays. Refill clears the filled flag and queues
 * syncFill on the thread pool. syncFill loads root categories first, then both style lists, then
 * the categories, because style construction looks up category UI names in the root category
 * array. Each reader first calls SafeWaitOne on _allLoadedWait with 5000 as the timeout and then
 * ensureFilled, which runs the fill on the calling thread if hasFilled is still false. Both flags
 * are longs holding 0 or 1, accessed through Interlocked so every thread reads a whole value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Categories;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LicensingV125;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesCaching
{
	/// <summary>
	/// Object that manages the cache for the article style selection dialog
	/// </summary>
	public class ArticleSelectionCacheManager
	{
		private readonly WebProject _webProject;
		private ArticleSelectCategoryInformation[ ] _allCategories;
		private WebStyleRootCategory[ ] _allRootStyleCategories;
		private ArticleSelectElementInformation[ ] _allStyles;
		private ArticleSelectElementInformation[ ] _allStylesWithDeprecated;
		/// <summary>
		/// Starts unsignalled; it is set after a background fill in Refill or after ensureFilled
		/// has filled on the caller's thread, and Refill replaces it with a fresh unsignalled
		/// instance.
		/// </summary>
		private ManualResetEvent _allLoadedWait = new ManualResetEvent( false );
		private long _hasFilled;

		/// <summary>
		/// Guards Refill against queueing a second fill while one is running; syncFill also sets it
		/// on the synchronous path.
		/// </summary>
		private bool insideFilling
		{
			get
			{
				return Interlocked.Read( ref _insideFilling ) != 0;
			}
			set
			{
				Interlocked.Exchange( ref _insideFilling, value ? 1 : 0 );
			}
		}

		private long _insideFilling;

		private bool hasFilled
		{
			get
			{
				return Interlocked.Read( ref _hasFilled ) != 0;
			}
			set
			{
				Interlocked.Exchange( ref _hasFilled, value ? 1 : 0 );
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="webProject"></param>
		public ArticleSelectionCacheManager( WebProject webProject )
		{
			_webProject = webProject;
		}

		#region SerializeToString

		/// <summary>
		/// String serializes the given ArticleSelectElementInformation
		/// </summary>
		/// <returns></returns>
		public static string SerializeToString( ArticleSelectElementInformation element )
		{
			// StringDictionary stores its keys lowercased, and the helper writes one key=value
			// line per entry with line breaks in values turned into backslash-n; OrderPosition
			// uses the invariant culture so the text does not depend on the current locale.
			return DictionarySerializationHelper.Serialize( new StringDictionary
			{
				{ "OrderPosition", element.OrderPosition.ToString( CultureInfo.InvariantCulture ) },
				{ "Name", element.Name },
				{ "UIName", element.UIName },
				{ "CategoryInternalName", element.CategoryInternalName },
				{ "RootCategoryInternalName", element.RootCategoryInternalName },
				{ "RootCategoryUIName", element.RootCategoryUIName },
				{ "CategoryUIName", element.CategoryUIName },
				{ "ElementName", element.ArticleStyle.Name }
			} );
		}

		#endregion

		private IEnumerable<ArticleSelectElementInformation> getAllStyles( bool includeDeprecated )
		{
			ThreadingHelper.SafeWaitOne( _allLoadedWait, 5000 );
			ensureFilled( );

			if( !includeDeprecated )
				return _allStyles;
			else
				return _allStylesWithDeprecated;
		}

		/// <summary>
		/// Returns all categories for articles
		/// </summary>
		/// <returns></returns>
		public IEnumerable<ArticleSelectCategoryInformation> GetAllCategories( )
		{
			ThreadingHelper.SafeWaitOne( _allLoadedWait, 5000 );
			ensureFilled( );
			return _allCategories;
		}

		/// <summary>
		/// Returns the style by the given name
		/// </summary>
		/// <param name="styleName"></param>
		/// <returns></returns>
		public ArticleSelectElementInformation GetStyleByName( string styleName )
		{
			if( styleName == null )
				throw new ArgumentNullException( "styleName" );
			if( string.IsNullOrEmpty( styleName ) )
				throw new ArgumentOutOfRangeException( "styleName" );

			// Matches names case-insensitively against non-deprecated styles only, so a deprecated
			// or unlicensed style name yields null.
			return getAllStyles( false ).FirstOrDefault( style => style.Name.EqualsNoCase( styleName ) );
		}

		/// <summary>
		/// Refill the cache
		/// </summary>
		public void Refill( )
		{
			// While a fill runs, further calls return at once and the running fill's result is
			// what readers get.
			if( insideFilling )
				return;

			// Readers that arrive after this point wait on the new event, so they block on this
			// fill rather than seeing the previous fill's signal.
			_allLoadedWait = new ManualResetEvent( false );

			// With hasFilled false, a reader whose wait times out before the background fill
			// completes runs the fill itself in ensureFilled.
			hasFilled = false;
			insideFilling = true;
			ThreadPoolManager.Instance.QueueWorkItem(
				delegate
				{
					try
					{
						syncFill( );
					}
					finally
					{
						// no not dispose to prevent event errors
						try
						{
							// Set in finally so waiters are released even when syncFill throws;
							// the event is not disposed, and an ObjectDisposedException here is
							// swallowed.
							_allLoadedWait.Set( );
						}
						catch( ObjectDisposedException )
						{
						}
					}
				}
			);
		}

		private void syncFill( )
		{
			insideFilling = true;

			// prevent exceptions
			using( new GenericDisposer( ( ) =>
				{
					insideFilling = false;
				}
			) )
			{
				// Must come first: addStyles resolves root and child UI names through
				// _allRootStyleCategories.
				_allRootStyleCategories = doGetAllRootStyleCategories( _webProject );
				_allStylesWithDeprecated = doGetAllStyles( _webProject, true );
				_allStyles = doGetAllStyles( _webProject, false );
				// Categories are derived only from the non-deprecated styles.
				_allCategories = doCreateCategories( _allStyles, _allRootStyleCategories );

				// done !
				hasFilled = true;
			}
		}

		private static WebStyleRootCategory[ ] doGetAllRootStyleCategories( WebProject webProject )
		{
			return webProject.StyleManager.GetCategories( ).ToArray( );
		}

		private static ArticleSelectCategoryInformation[ ] doCreateCategories(
			IEnumerable<ArticleSelectElementInformation> allStyles,
			WebStyleRootCategory[ ] allRootStyleCategories )
		{
			List<ArticleSelectCategoryInformation> result = new List<ArticleSelectCategoryInformation>( );

			foreach( ArticleSelectElementInformation ei in allStyles )
			{
				ArticleSelectCategoryInformation cat = new ArticleSelectCategoryInformation( )
				{
					CategoryInternalName = ei.CategoryInternalName
				};

				// Keeps one entry per distinct CategoryInternalName, compared ordinally with ==.
				if( result.FindIndex( x => x.CategoryInternalName == cat.CategoryInternalName ) < 0 )
				{
					WebStyleChildCategory wsc = null;
					// Searches root categories in order and takes the first child with that
					// internal name; with no match ThirdOrderPosition keeps its default value.
					foreach( WebStyleRootCategory wsrc in allRootStyleCategories )
					{
						wsc
							= wsrc.ChildCategories.FirstOrDefault(
								cc => cc.InternalName == cat.CategoryInternalName );
						if( wsc != null )
							break;
					}

					if( wsc != null )
					{
						cat.ThirdOrderPosition = wsc.OrderPosition;
					}

					result.Add( cat );
				}
			}

			// Ties on CompareItem are broken by ordinal comparison of the internal name, so the
			// resulting order does not depend on input order.
			result.Sort(
				( x, y ) =>
				{
					// compare by orderPosition and add a string comparision
					int comp = x.CompareItem.CompareTo( y.CompareItem );
					if( comp != 0 )
						return comp;

					return string.CompareOrdinal( x.CategoryInternalName, y.CategoryInternalName );
				}
			);

			return result.ToArray( );
		}

		private ArticleSelectElementInformation[ ] doGetAllStyles( WebProject webProject, bool includeDeprecated )
		{
			List<ArticleSelectElementInformation> result
				= new List<ArticleSelectElementInformation>( );

			IEnumerable<WebArticleStyle> validArticleStyles
				= webProject.PageManager.GetValidArticleStylesIntelli(
						WebStyleManager.AllCategoryName );
			// includeDeprecated true keeps every style; false drops those whose IsDeprecated is
			// set.
			IEnumerable<WebArticleStyle> validArticleStylesFilterd
				= validArticleStyles.Where(
					style =>
						includeDeprecated || !style.IsDeprecated );
			addStyles( result, validArticleStylesFilterd );

			// Example: styles (2, "B"), (1, "Z"), (2, "A") sort to Z, A, B: by OrderPosition
			// first, then by ordinal name.
			result.Sort(
				( x, y ) =>
				{
					// compare by orderPosition and add a string comparision
					int comp = x.OrderPosition.CompareTo( y.OrderPosition );
					if( comp != 0 )
						return comp;

					return string.CompareOrdinal( x.Name, y.Name );
				}
			);

			return result.ToArray( );
		}

		private void addStyles(
			ICollection<ArticleSelectElementInformation> result,
			IEnumerable<WebArticleStyle> styles )
		{
			foreach( WebArticleStyle style in styles )
			{
				// Styles needing an unlicensed feature are left out of the arrays, so no lookup in
				// this class can return them.
				if( !HasSufficientLicenseToInsertStyle( style ) )
					continue;

				result.Add(
					new ArticleSelectElementInformation
						{
							OrderPosition = style.OrderPosition,
							Name = style.Name,
							UIName = style.UINameIntelligent,
							Element = style,
							RootCategoryInternalName = style.RootCategoryInternalName,
							RootCategoryUIName = getRootCategoryUIName( style.RootCategoryInternalName ),
							CategoryInternalName = style.ChildCategoryInternalName,
							CategoryUIName = getChildCategoryUIName( style.RootCategoryInternalName, style.ChildCategoryInternalName )
						}.Recalculate( )
				);
			}
		}

		/// <summary>
		/// Matches root internal names case-insensitively; an unmatched name falls back to
		/// WebStyleRootCategory.DefaultName.
		/// </summary>
		string getRootCategoryUIName( string rootCategoryInternalName )
		{
			foreach( WebStyleRootCategory wsrc in _allRootStyleCategories )
			{
				if( string.Compare( wsrc.InternalName, rootCategoryInternalName, StringComparison.OrdinalIgnoreCase ) == 0 )
				{
					return wsrc.UIName;
				}
			}

			return WebStyleRootCategory.DefaultName;
		}

		/// <summary>
		/// The root loop does not break, so if several root categories match, the last one is used;
		/// the child is then matched case-insensitively, falling back to
		/// WebStyleChildCategory.DefaultName.
		/// </summary>
		string getChildCategoryUIName( string rootCategoryInternalName, string childCategoryInternalName )
		{
			WebStyleRootCategory wsrc = null;
			foreach( WebStyleRootCategory s in _allRootStyleCategories )
			{
				if( string.Compare( s.InternalName, rootCategoryInternalName, StringComparison.OrdinalIgnoreCase ) == 0 )
				{
					wsrc = s;
				}
			}
			if( wsrc == null )
				return WebStyleChildCategory.DefaultName;

			foreach( WebStyleChildCategory wscc in wsrc.ChildCategories )
			{
				if( string.Compare( wscc.InternalName, childCategoryInternalName, StringComparison.OrdinalIgnoreCase ) == 0 )
				{
					return wscc.UIName;
				}
			}

			return WebStyleChildCategory.DefaultName;
		}

		/// <summary>
		/// Evaluates the licensing situation
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static bool HasSufficientLicenseToInsertStyle( WebArticleStyle style )
		{
			// A style with RequiredFeature None needs no license; otherwise the LicenseManager
			// singleton decides.
			return style.RequiredFeature == FeatureTypes.None
				|| LicenseManager.Instance.HasFeature( style.RequiredFeature );
		}

		private void ensureFilled( )
		{
			ThreadingHelper.SafeWaitOne( _allLoadedWait, 5000 );

			// When the background fill has finished, nothing more is done; otherwise the fill runs
			// here and the event is set so later waits return without timing out.
			if( hasFilled )
				return;

			syncFill( );
			_allLoadedWait.Set( );
		}

		/// <summary>
		/// Get all styles for one root category.
		/// Filters are *not* applied
		/// </summary>
		/// <param name="rootCategory"></param>
		/// <returns></returns>
		public ArticleSelectElementInformation[ ] GetStylesForRootCategory( WebStyleRootCategory rootCategory )
		{
			ThreadingHelper.SafeWaitOne( _allLoadedWait, 5000 );
			ensureFilled( );

			// Root names are compared ordinally with ==; styles with an empty root category name
			// are listed under the category whose IsDefaultCategory is true.
			return
				getAllStyles( false ).Where(
					ei => ei.RootCategoryInternalName == rootCategory.InternalName ||
						( string.IsNullOrEmpty( ei.RootCategoryInternalName ) && rootCategory.IsDefaultCategory ) ).ToArray( );
		}

		/// <summary>
		/// Get all root style categories.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<WebStyleRootCategory> GetAllRootStyleCategories( )
		{
			ThreadingHelper.SafeWaitOne( _allLoadedWait, 5000 );
			ensureFilled( );

			return _allRootStyleCategories;
		}

		/// <summary>
		/// Determine if we have any valid style for the given root category.
		/// Filters *are* applied.
		/// </summary>
		/// <param name="rootCategory"></param>
		/// <param name="validArticleStyleNames"></param>
		/// <returns></returns>
		public bool HasValidArticleStylesInRootCategory(
			WebStyleRootCategory rootCategory,
			IList<string> validArticleStyleNames )
		{
			// A first entry of "*" allows every style, so the result is true without any lookups.
			string foo = validArticleStyleNames.FirstOrDefault( );
			if( foo != null && foo == "*" )
				return true;

			// Each name goes through GetStyleByName, which throws for null or empty names;
			// unknown, deprecated or unlicensed names give null and do not count.
			return
				validArticleStyleNames.Select( GetStyleByName ).Any(
					articleStyle =>
						articleStyle != null && articleStyle.RootCategoryInternalName == rootCategory.InternalName );
		}

		private IEnumerable<string> GetAllAllowedArticleStyleNamesForArea( string areaName, bool allowDeprecated )
		{
			return getAllStyles( allowDeprecated ).Where(
				articleStyle =>
					articleStyle.IsAllowedForArea( areaName ) ).Select(
						articleStyle =>
							articleStyle.Name ).ToArray( );
		}

		/// <summary>
		/// Returns all names of the style available for component areas in the given page
		/// </summary>
		/// <param name="page"></param>
		/// <param name="areaName"></param>
		/// <param name="allowDeprecated"></param>
		/// <returns></returns>
		public string[ ] GetArticleStyleNamesAllowedForPageInArea( WebPage page, string areaName, bool allowDeprecated )
		{
			PageTemplateAreaInfo pti
				= PageTemplateFileManager.GetPageTemplateInfo( page ).AreaInfos.FirstOrDefault(
					i => i.Name == areaName );

			// An area name not found in the page template gives an empty list of template-listed
			// styles.
			string[ ] foo = ( pti == null ) ? new List<string>( ).ToArray( ) : pti.ValidArticleStyles.ToArray( );
			List<string> styleNames = new List<string>( );

			if( foo.Length != 0 )
			{
				styleNames.AddRange( foo );
			}

			// Template-listed names come first, followed by every style allowed for the beautified
			// area name; duplicates between the two lists are kept.
			string areaNameUi = WebArticle.BeautifyAreaName( areaName );
			styleNames.AddRange( GetAllAllowedArticleStyleNamesForArea( areaNameUi, allowDeprecated ) );

			return styleNames.ToArray( );
		}
	}
}
