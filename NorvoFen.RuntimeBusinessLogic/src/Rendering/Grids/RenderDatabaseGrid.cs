/*
 * Renders one database page item as a grid, wrapped in an outer style template. FillFromParameters
 * supplies the template name, so it must run before PrepareRendering does its lookups.
 * PrepareRendering loads the templates and fills the shared Items list, either with header and
 * per-field cells or with one item per record. FormatGridItem then renders whichever item is
 * current. Render finally replaces Items with a single item and places the base grid output into
 * the style template's #data(_database) macro.
 */
using System;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;


namespace NorvoFen.RuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Renders a database grid.
	/// </summary>
	public class RenderDatabaseGrid : RenderGrid
	{
		private readonly WebDatabase _database;
		/// <summary>
		/// Maps "title0", "title1" and so on to field names, keyed by the field's position in
		/// FieldDefinitions; formatGridHeader reads these to fill column titles.
		/// </summary>
		private readonly StringStringDictionary _gridHeaders = new StringStringDictionary();

		/// <summary>
		/// The header, URL and image templates are loaded only when PrepareRendering falls back to
		/// the standard item template.
		/// </summary>
		private ItemTemplate _itemTemplate;
		private ItemTemplate _itemTemplateHeader;
		private ItemTemplate _itemTemplateImage;
		private string _itemTemplateName;
		private string _itemTemplateNameRow2;
		private ItemTemplate _itemTemplateRow2;
		private ItemTemplate _itemTemplateUrl;
		/// <summary>
		/// Fixed to "_database" in the constructor and passed as the third argument whenever the
		/// outer style template is looked up.
		/// </summary>
		private readonly string _styleItemName;
		private ItemTemplate _styleItemTemplate;
		private string _styleItemTemplateName;


		public RenderDatabaseGrid(IRuntimeBusinessLogicHost host,
		                          RenderDispatcher dispatcher,
		                          RenderingContext context,
		                          IRenderingInputOutputContexts inputOutputContexts,
		                          WebDatabase database)
			: base(host, dispatcher, context, inputOutputContexts)
		{
			_database = database;
			_styleItemName = "_database";
		}

		public override WebPageItem CurrentPageItem
		{
			get { return _database; }
		}

		protected override GridTemplate.GridTemplateType GridType
		{
			get { return GridTemplate.GridTemplateType.Database; }
		}





		public override void FillFromParameters(StringStringDictionary parameters)
		{
			base.FillFromParameters(parameters);
			// Both the item template and the outer style template are looked up under the same
			// grid-template value, and the row-2 name appends ",row2", so "list" gives
			// "list,row2".
			_itemTemplateName = parameters["grid-template"];
			_styleItemTemplateName = parameters["grid-template"];
			_itemTemplateNameRow2 = _itemTemplateName + ",row2";
			// A missing or empty grid-template stops rendering with a RenderException.
			if (string.IsNullOrEmpty(_itemTemplateName))
			{
				throw new RenderException(Properties.Resources.Str_RenderDatabaseGrid_MissingValueForDatabaseTemplateGridtemplate);
			}
		}




		public override string Render()
		{
			Engine.Gui.CheckAsyncStopProcessing();
			// The base grid output becomes the value of the _database macro in the style template
			// below.
			var s = base.Render();

			if (_styleItemTemplate == null)
			{
				throw new Exception("Style item template is NULL.");
			}
			var gridCode = _styleItemTemplate.TextCode;

			// Without this macro in the style template, the base output never reaches the result,
			// and only a warning is logged.
			if (gridCode.IndexOf(@"#data(_database)", StringComparison.Ordinal) < 0)
			{
				Log.LogWarning("No #data(_database) macro found.");
			}
			// Items is reduced to one item holding the page item's macros plus _database, and it
			// is made current so ProcessItemDataMacros resolves #data(...) against it.
			Items.Clear();
			var v = GetPageItemMacros(_database);
			v.Values["_database"] = s;

			Items.Add(v);

			CurrentGridItem = Items[0];

			var resultTemplateCode = ProcessItemDataMacros(gridCode, Context, string.Empty);

			return resultTemplateCode;
		}

		protected override void PrepareRendering()
		{
			base.PrepareRendering();

			_styleItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(
				_styleItemTemplateName,
				ItemTemplateType.Database,
				_styleItemName);

			_itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Database);
			_itemTemplateRow2 = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateNameRow2, ItemTemplateType.Database);

			var databaseStyle =
				_database.SelfLoadStyle();

			// b counts every field definition, including GUI-only ones, so header keys follow
			// positions in FieldDefinitions. With fields A, B (GUI only) and C, the keys are
			// title0=A and title2=C.
			var b = 0;
			foreach (var fieldDefinition in databaseStyle.FieldDefinitions)
			{
				if (!fieldDefinition.IsForGuiOnly)
				{
					var dataColumnName = string.Format("title{0}", b);
					_gridHeaders[dataColumnName] = fieldDefinition.Name;

					// With no custom item template, each visible field also becomes a header item,
					// and FormatGridItem renders it with the header template.
					if (_itemTemplate.IsNullOrEmpty())
					{
						var v = new RenderGridItemValues();

						v.Values["value"] = fieldDefinition.Name;
						v.Values["title"] = fieldDefinition.Name;
						v.IsDatabaseHeader = true;
						Items.Add(v);
					}
				}
				b++;
			}

			// Fallback: switch to the StandardName grid and item templates plus their _header,
			// _url and _image variants. A missing template only logs a warning.
			if (_itemTemplate.IsNullOrEmpty())
			{
				GridTemplateName = StandardName;
				GridTemplate = TemplateProject.GridTemplateManager.GetGridTemplateByName(GridTemplateName, GridType);
				_itemTemplateName = StandardName;
				_itemTemplate =
					TemplateProject.ItemTemplateManager.GetItemTemplate(
						_itemTemplateName,
						ItemTemplateType.Database);

				_itemTemplateHeader =
					TemplateProject.ItemTemplateManager.GetItemTemplate(
						_itemTemplateName + "_header",
						ItemTemplateType.Database);

				_itemTemplateUrl =
					TemplateProject.ItemTemplateManager.GetItemTemplate(
						_itemTemplateName + "_url",
						ItemTemplateType.Database);

				_itemTemplateImage =
					TemplateProject.ItemTemplateManager.GetItemTemplate(
						_itemTemplateName + "_image",
						ItemTemplateType.Database);

				// Cols becomes the number of visible fields, so each grid row holds one cell per
				// field, matching the per-field items added below.
				Cols = 0;

				foreach (var fieldDefinition in databaseStyle.FieldDefinitions)
				{
					if (!fieldDefinition.IsForGuiOnly)
					{
						Cols += 1;
					}
					b++;
				}
				if (_itemTemplate.IsNullOrEmpty())
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseelementsWasNotFound);
				}
				if (_itemTemplateHeader.IsNullOrEmpty())
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseColumnheadersWasNotFound);
				}
				if (_itemTemplateUrl.IsNullOrEmpty())
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForLinkDatabaseelementsWasNotFound);
				}
				if (_itemTemplateImage.IsNullOrEmpty())
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForImageDatabaseelementsWasNotFound);
				}
			}
			else
			{
				// With a custom template, the header items are discarded, and column titles are
				// substituted directly into the grid's StartCode instead.
				GridTemplate.StartCode = formatGridHeader(GridTemplate.StartCode);
				Items.Clear();
			}

			// If the style template is missing or empty, it is looked up again under StandardName
			// with the same "_database" name.
			if (_styleItemTemplate.IsNullOrEmpty())
			{
				_styleItemTemplateName = StandardName;

				_styleItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(
					_styleItemTemplateName,
					ItemTemplateType.Database,
					_styleItemName);

				if (_styleItemTemplate.IsNullOrEmpty())
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseWasNotFound);
				}
			}
			// When the database has no Items, the grid holds only the header items from the
			// standard path, or nothing at all with a custom template.
			if (_database.Items != null)
			{
				foreach (var di in _database.Items)
				{
					var styleFormatItemValues = Page.Styles.ApplyStyleFormat(di);
					// With the standard template, each record yields one cell per visible field.
					// Each cell is flagged as a URL or image by the field type and takes its value
					// from the styled values under the field's name. With a custom template, each
					// record is a single item carrying all its styled values.
					if (_itemTemplateName == StandardName)
					{
						foreach (var fieldDefinition in databaseStyle.FieldDefinitions)
						{
							if (!fieldDefinition.IsForGuiOnly)
							{
								var bi = new RenderGridItemValues
								{
									IsDatabaseUrl = fieldDefinition.FieldType == StyleFieldType.UrlSelect,
									IsDatabaseImage = fieldDefinition.FieldType == StyleFieldType.ImageSelect,
									IsDatabaseHeader = false,
									DatabaseItem = di
								};
								bi.Values["value"] = styleFormatItemValues[fieldDefinition.Name];
								Items.Add(bi);
							}
						}
					}
					else
					{
						var bi = new RenderGridItemValues
						{
							DatabaseItem = di,
							IsDatabaseHeader = false,
							IsDatabaseUrl = false,
							IsDatabaseImage = false,
							Values = styleFormatItemValues
						};
						Items.Add(bi);
					}
				}
			}
		}

		/// <summary>
		/// The template is chosen in priority order: header, then URL, then image, then ordinary
		/// rows. Row2State selects the row-2 template only when one exists. A missing header, URL
		/// or image template logs a warning and leaves the code null.
		/// </summary>
		protected override string FormatGridItem()
		{
			string templateTextCode = null;

			if (CurrentGridItem != null)
			{
				string defaultValue = null;
				if (CurrentGridItem.IsDatabaseHeader)
				{
					if (_itemTemplateHeader.IsNullOrEmpty())
					{
						Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseColumnheadersWasNotFound);
					}
					else
					{
						defaultValue = _itemTemplateHeader.EmptyItemCode;
						templateTextCode = _itemTemplateHeader.TextCode;
					}
				}
				else if (CurrentGridItem.IsDatabaseUrl)
				{
					if (_itemTemplateUrl.IsNullOrEmpty())
					{
						Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForLinkDatabaseelementsWasNotFound);
					}
					else
					{
						defaultValue = _itemTemplateUrl.EmptyItemCode;
						templateTextCode = _itemTemplateUrl.TextCode;
					}
				}
				else if (CurrentGridItem.IsDatabaseImage)
				{
					if (_itemTemplateImage.IsNullOrEmpty())
					{
						Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForImageDatabaseelementsWasNotFound);
					}
					else
					{
						defaultValue = _itemTemplateImage.EmptyItemCode;
						templateTextCode = _itemTemplateImage.TextCode;
					}
				}
				else if (_itemTemplateRow2.IsNullOrEmpty())
				{
					defaultValue = _itemTemplate.EmptyItemCode;
					templateTextCode = _itemTemplate.TextCode;
				}
				else
				{
					if (Row2State)
					{
						defaultValue = _itemTemplateRow2.EmptyItemCode;
						templateTextCode = _itemTemplateRow2.TextCode;
					}
					else
					{
						defaultValue = _itemTemplate.EmptyItemCode;
						templateTextCode = _itemTemplate.TextCode;
					}
				}

				// Fills #data macros from CurrentGridItem, using the chosen template's
				// EmptyItemCode as the default value.
				templateTextCode = ProcessItemDataMacros(templateTextCode, Context, defaultValue);

				// RenderDispatcher receives the code by ref and may rewrite it. It runs both
				// before and after the plug-in hook, so macros that the plug-in inserts are
				// processed as well.
				var renderDispatcher1 = new RenderDispatcher(Host, Dispatcher, Context, InputOutputContexts,
				                                            ref templateTextCode);

				
				if (PlugIn != null)
				{
					templateTextCode = PlugIn.OnRenderDatabaseItem(templateTextCode,
																	 this);
				}

				var renderDispatcher2 = new RenderDispatcher(Host, Dispatcher, Context, InputOutputContexts,
				                                            ref templateTextCode);

			}
			return templateTextCode;
		}

		/// <summary>
		/// The "target" and "nofollow" parameters read companion values stored under name +
		/// "_target" or name + "_nofollow", so #data(link) with "target" reads "link_target". Any
		/// other parameter goes to the base class.
		/// </summary>
		protected override bool OnNeedItemMacroInformation(ref string value,
		                                                   string name,
		                                                   string parameter)
		{
			if (parameter == "target")
			{
				value = Convert.ToString(CurrentGridItem.Values[name + "_target"]);
				return true;
			}
			if (parameter == "nofollow")
			{
				value = Convert.ToString(CurrentGridItem.Values[name + "_nofollow"]);
				return true;
			}
			return base.OnNeedItemMacroInformation(ref value, name, parameter);
		}

		private string formatGridHeader(string startCode)
		{
			// Matches #data(x) or #data('x') with optional spaces inside the parentheses; group 1
			// holds the name without quotes.
			var regex =
				new Regex(@"#data\(\s*'?([^\)']+)'?\s*\)");
			MatchCollection mc = regex.Matches(startCode);
			foreach (Match m in mc)
			{
				var groups = 
					ProducerStringHelper.GetEffectiveMatchGroups(m);
				// The name is lowercased, so #data(Title0) finds the "title0" key.
				var macroNameAndParameters = groups[1].Value.ToLowerInvariant();
				
				string item;
				// "name" yields the database name. Any other name must start with "title" or an
				// exception is thrown, and its value comes from _gridHeaders.
				if (macroNameAndParameters == "name")
				{
					item = _database.Name;
				}
				else
				{
					if (macroNameAndParameters.IndexOf("title", StringComparison.Ordinal) != 0)
					{
						throw new Exception(string.Format("Expected 'title' at the start of string '{0}'.", macroNameAndParameters));
					}
					if (Log != null)
					{
						Log.LogWarning(string.Format(Properties.Resources.Str_RenderDatabaseGrid_UseTheDirectLiteralNameInsteadOfAMacro, macroNameAndParameters,
						                    _database.Name));
					}
					
					item = _gridHeaders[macroNameAndParameters];
				}
					// Replace substitutes every occurrence of the matched text, not only this one.
					startCode = startCode.Replace(m.Value, item);

			}

			return startCode;
		}
	}

}
