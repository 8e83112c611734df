/*
 * Renders a database page item as a grid. FillFromParameters takes the template name from the
 * grid-template parameter, and it must run before PrepareRendering, which loads the templates and
 * fills Items. With a custom item template, Items holds one item per database row carrying all
 * style-formatted values, and the grid start code gets its #data header macros filled. Without
 * one, standard templates are used and Items gets one header item per non-GUI-only field plus one
 * item per such field of each row. FormatGridItem picks a template for each item, and Render wraps
 * the grid output in the style item template through the _database macro.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids {
	public class RenderDatabaseGrid : RenderGrid
	{
		private readonly WebDatabase _database;
		/// <summary>
		/// Extra name passed when looking up the style template; it equals the key under which
		/// Render stores the grid output.
		/// </summary>
		private readonly string _styleItemName;
		private ItemTemplate _itemTemplate;
		private ItemTemplate _itemTemplateHeader;
		private ItemTemplate _itemTemplateImage;
		private string _itemTemplateName;
		private string _itemTemplateNameRow2;
		private ItemTemplate _itemTemplateRow2;
		private ItemTemplate _itemTemplateUrl;
		private ItemTemplate _styleItemTemplate;
		private string _styleItemTemplateName;

		/// <summary>
		/// Maps titleN to a field name, where N counts every style field, GUI-only ones included.
		/// With fields A (GUI-only), B and C it holds title1=B and title2=C, and no title0.
		/// </summary>
		private readonly StringStringDictionary _gridHeaders = new StringStringDictionary();

		public RenderDatabaseGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context,
		                          IRenderingInputOutputContexts inputOutputContexts, WebDatabase database)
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
			_itemTemplateName = parameters["grid-template"];
			_styleItemTemplateName = parameters["grid-template"];
			// For grid-template "list", the alternate-row template is named "list,row2".
			_itemTemplateNameRow2 = _itemTemplateName + ",row2";
			if (string.IsNullOrEmpty(_itemTemplateName))
			{
				throw
					new RenderException(
						Properties.Resources.Str_RenderDatabaseGrid_MissingValueForDatabaseTemplateGridtemplate);
			}
		}

		public override string Render()
		{
			Engine.Gui.CheckAsyncStopProcessing();
			string contents = base.Render();
			// Only PrepareRendering assigns this field, and it can still be null after its
			// standard fallback fails, so Render throws here instead of rendering.
			if (_styleItemTemplate == null)
			{
				throw new System.Exception("Style item template is NULL.");
			}
			string result = _styleItemTemplate.TextCode;
			// Without this macro the grid output stored below does not appear in the result, so a
			// warning is logged.
			if (result.IndexOf("#data(_database)", System.StringComparison.Ordinal) < 0)
			{
				Log.LogWarning("No #data(_database) macro found.");
			}
			// Items is replaced by a single item holding the page item's macros plus the grid
			// output. That item becomes CurrentGridItem, so ProcessItemDataMacros resolves
			// #data(_database) against it.
			Items.Clear();
			RenderGridItemValues item = GetPageItemMacros(_database);
			item.Values["_database"] = contents;
			Items.Add(item);
			CurrentGridItem = Items[0];
			return ProcessItemDataMacros(result, Context, string.Empty);
		}

		protected override void PrepareRendering()
		{
			base.PrepareRendering();
			// The style template and the item template are looked up under the same grid-template
			// name; the style lookup adds the _database name.
			_styleItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_styleItemTemplateName, ItemTemplateType.Database,
			                                                         _styleItemName);
			_itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Database);
			_itemTemplateRow2 = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateNameRow2, ItemTemplateType.Database);
			WebDatabaseStyle style = _database.SelfLoadStyle();
			int i = 0;
			foreach (WebStyleFieldDefinitionBase field in style.FieldDefinitions)
			{
				if (!field.IsForGuiOnly)
				{
					string key = string.Format("title{0}", i);
					_gridHeaders[key] = field.Name;
					// Header items are built only when the named item template is missing, which
					// means only for the standard layout.
					if (EmptyHelper.IsNullOrEmpty(_itemTemplate))
					{
						var item = new RenderGridItemValues();
						item.Values["value"] = field.Name;
						item.Values["title"] = field.Name;
						item.IsDatabaseHeader = true;
						Items.Add(item);
					}
				}
				i++;
			}
			// Fallback: the grid, item, header, URL and image templates are all loaded under
			// StandardName, and a missing one only logs a warning.
			if (EmptyHelper.IsNullOrEmpty(_itemTemplate))
			{
				GridTemplateName = StandardName;
				GridTemplate = TemplateProject.GridTemplateManager.GetGridTemplateByName(GridTemplateName, GridType);
				_itemTemplateName = StandardName;
				_itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Database);
				_itemTemplateHeader = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName + "_header", ItemTemplateType.Database);
				_itemTemplateUrl = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName + "_url", ItemTemplateType.Database);
				_itemTemplateImage = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName + "_image", ItemTemplateType.Database);

				// Cols becomes the number of non-GUI-only fields, so four fields with one GUI-only
				// give three columns.
				Cols = 0;
				foreach (WebStyleFieldDefinitionBase field in style.FieldDefinitions)
				{
					if (!field.IsForGuiOnly)
					{
						Cols++;
					}
					i++;
				}

				if (EmptyHelper.IsNullOrEmpty(_itemTemplate))
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseelementsWasNotFound);
				}
				if (EmptyHelper.IsNullOrEmpty(_itemTemplateHeader))
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseColumnheadersWasNotFound);
				}
				if (EmptyHelper.IsNullOrEmpty(_itemTemplateUrl))
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForLinkDatabaseelementsWasNotFound);
				}
				if (EmptyHelper.IsNullOrEmpty(_itemTemplateImage))
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForImageDatabaseelementsWasNotFound);
				}
			}
			else
			{
				// A custom grid gets its #data header macros filled in its start code, and Items
				// is emptied before the rows are added below.
				GridTemplate.StartCode = formatGridHeader(GridTemplate.StartCode);
				Items.Clear();
			}


			// The style template falls back to StandardName on its own, whether or not the item
			// template did.
			if (EmptyHelper.IsNullOrEmpty(_styleItemTemplate))
			{
				_styleItemTemplateName = StandardName;
				_styleItemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_styleItemTemplateName, ItemTemplateType.Database, _styleItemName);
				if (EmptyHelper.IsNullOrEmpty(_styleItemTemplate))
				{
					Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseWasNotFound);
				}
			}


			// A null item list leaves only the header items, if there are any.
			if (_database.Items != null)
			{
				foreach (WebDatabaseItem databaseItem in _database.Items)
				{
					StringObjectDictionary itemValues = Page.Styles.ApplyStyleFormat(databaseItem);
					// This is also true when grid-template names the standard template directly.
					// In that case value items are built per field, but the header, URL and image
					// templates stay unloaded.
					if (_itemTemplateName == StandardName)
					{
						// Adds one item per non-GUI-only field of each row: two rows with three
						// such fields add six items after the three header items.
						foreach (WebStyleFieldDefinitionBase field in style.FieldDefinitions)
						{
							if (!field.IsForGuiOnly)
							{
								var item = new RenderGridItemValues();
								item.IsDatabaseUrl = field.FieldType == StyleFieldType.UrlSelect;
								item.IsDatabaseImage = field.FieldType == StyleFieldType.ImageSelect;
								item.IsDatabaseHeader = false;
								item.DatabaseItem = databaseItem;
								item.Values["value"] = itemValues[field.Name];
								Items.Add(item);
							}
						}
					}
					else
					{
						var item = new RenderGridItemValues();
						item.DatabaseItem = databaseItem;
						item.IsDatabaseHeader = false;
						item.IsDatabaseUrl = false;
						item.IsDatabaseImage = false;
						// A custom template gets the whole formatted row, so it can reference any
						// field by name.
						item.Values = itemValues;
						Items.Add(item);
					}
				}
			}
		}

		protected override string FormatGridItem()
		{
			var contents = (string)null;
			if (CurrentGridItem != null)
			{
				var placeholderTemplate = (string)null;
				// Templates are tried in the order header, URL, image, then row template. A
				// missing header, URL or image template logs a warning and leaves contents null.
				if (CurrentGridItem.IsDatabaseHeader)
				{
					if (EmptyHelper.IsNullOrEmpty(_itemTemplateHeader))
					{
						Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForDatabaseColumnheadersWasNotFound);
					}
					else
					{
						placeholderTemplate = _itemTemplateHeader.EmptyItemCode;
						contents = _itemTemplateHeader.TextCode;
					}
				}
				else if (CurrentGridItem.IsDatabaseUrl)
				{
					if (EmptyHelper.IsNullOrEmpty(_itemTemplateUrl))
					{
						Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForLinkDatabaseelementsWasNotFound);
					}
					else
					{
						placeholderTemplate = _itemTemplateUrl.EmptyItemCode;
						contents = _itemTemplateUrl.TextCode;
					}
				}
				else if (CurrentGridItem.IsDatabaseImage)
				{
					if (EmptyHelper.IsNullOrEmpty(_itemTemplateImage))
					{
						Log.LogWarning(Properties.Resources.Str_RenderDatabaseGrid_StandardTemplateForImageDatabaseelementsWasNotFound);
					}
					else
					{
						placeholderTemplate = _itemTemplateImage.EmptyItemCode;
						contents = _itemTemplateImage.TextCode;
					}
				}
				else if (EmptyHelper.IsNullOrEmpty(_itemTemplateRow2))
				{
					placeholderTemplate = _itemTemplate.EmptyItemCode;
					contents = _itemTemplate.TextCode;
				}
				else if (Row2State)
				{
					placeholderTemplate = _itemTemplateRow2.EmptyItemCode;
					contents = _itemTemplateRow2.TextCode;
				}
				else
				{
					placeholderTemplate = _itemTemplate.EmptyItemCode;
					contents = _itemTemplate.TextCode;
				}
				// Contents is passed by reference, so each RenderDispatcher can rewrite it in
				// place. The plug-in sees the text after the first dispatch, and its result is
				// dispatched again.
				contents = ProcessItemDataMacros(contents, Context, placeholderTemplate);
					new RenderDispatcher(Host, Dispatcher, Context, InputOutputContexts, ref contents);
				if (PlugIn != null)
				{
					contents = PlugIn.OnRenderDatabaseItem(contents, this);
				}
			    new RenderDispatcher(Host, Dispatcher, Context, InputOutputContexts, ref contents);
			}
			return contents;
		}

		protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
		{
			// For a name such as "homepage", "target" and "nofollow" read the values stored under
			// homepage_target and homepage_nofollow. Other parameters go to the base class.
			if (parameter == "target")
			{
				value = System.Convert.ToString(CurrentGridItem.Values[name + "_target"]);
				return true;
			}
			if (parameter == "nofollow")
			{
				value = System.Convert.ToString(CurrentGridItem.Values[name + "_nofollow"]);
				return true;
			}
			return base.OnNeedItemMacroInformation(ref value, name, parameter);
		}

		private string formatGridHeader(string startCode)
		{
			// Matches #data(...) with optional spaces and single quotes around the parameter, for
			// example #data('title1').
			var re = new Regex(@"#data\(\s*'?([^\)]+)'?\s*\)");
			MatchCollection matches = re.Matches(startCode);
			foreach (Match m in matches)
			{
				List<Group> groups = ProducerStringHelper.GetEffectiveMatchGroups(m);
				// The parameter is lowercased, so NAME matches name and TITLE1 finds the lowercase
				// title1 key in _gridHeaders.
				string macroParameter = groups[1].Value.ToLowerInvariant();
				string replace;
				if (macroParameter == "name")
				{
					replace = _database.Name;
				}
				else if (macroParameter.IndexOf("title", System.StringComparison.Ordinal) == 0) // Provides backwards compatibility to old-style titles, like title0, title1, ...
				{
					if (Log != null)
					{
						Log.LogWarning(string.Format(Properties.Resources.Str_RenderDatabaseGrid_UseTheDirectLiteralNameInsteadOfAMacro, macroParameter, _database.Name));
					}
					// N is the field's position among all style fields, as described for
					// _gridHeaders.
					replace = _gridHeaders[macroParameter];
				}
				else
				{
					// Any parameter other than name, or one starting with title, aborts the
					// render.
					throw new System.Exception(string.Format("Expected 'title' at the start of string '{0}'.", macroParameter));
				}
				// Replace swaps every occurrence of the matched text, so identical repeated macros
				// are all filled by the first match.
				startCode = startCode.Replace(m.Value, replace);
			}
			return startCode;
		}
	}
}
