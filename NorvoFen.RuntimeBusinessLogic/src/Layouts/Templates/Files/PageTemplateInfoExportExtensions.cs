/*
 * Turns a PageTemplateInfo into a plain graph of Root, Area and Style objects for JSON output;
 * with default Newtonsoft settings, the lowercase property names become the JSON keys unchanged.
 * Each area carries its container, paragraph and paragraph column styles. Each style is reduced to
 * its settings bag and to its field definitions, each one stored through StoreToJson. A null info
 * fails at the first line.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files
{
	public static class PageTemplateInfoExportExtensions
	{
		public static object GetRawJsonInfos( this PageTemplateInfo info )
		{
			Root root = new Root()
			{
				name = info.Name,
				areas = new List <Area>()
			};

			// When AreaInfos is null, the result still holds an empty areas list, not null.
			if ( info.AreaInfos != null )
			{
				foreach ( PageTemplateAreaInfo areaInfo in info.AreaInfos )
				{
					var area = new Area()
					{
						name = areaInfo.Name,

						containerStyle = fillStyle( areaInfo.ContainerStyle ),
						paragraphStyle = fillStyle( areaInfo.ParagraphStyle ),
						paragraphColumnStyle = fillStyle( areaInfo.ParagraphColumnStyle )
					};

					root.areas.Add( area );
				}
			}

			return root;
		}

		/// <summary>
		/// A null style gives a Style whose settings and fields are both null.
		/// </summary>
		static Style fillStyle( Layouts.Styles.Articles.IArticleStyleLike areaStyle )
		{
			var root = new Style()
			{
				settings = areaStyle?.DynamicSettings,

				fields = areaStyle?.FieldDefinitions ?.
					                  Select( fd => fd.StoreToJson() ) ! ?.
					                  Cast <object>().
					                  ToList()
			};

			return root;
		}

		public sealed class Root
		{
			public string name { get; set; }
			public List <Area> areas { get; set; }
		}

		public sealed class Area
		{
			public string name { get; set; }

			public Style containerStyle { get; set; }
			public Style paragraphStyle { get; set; }
			public Style paragraphColumnStyle { get; set; }
		}

		public sealed class Style
		{
			public IDictionary < string, string > settings { get; set; }
			public List <object> fields { get; set; }
		}

		public sealed class Settings
		{
			public bool showcssinputfields { get; set; }
		}
	}
}
