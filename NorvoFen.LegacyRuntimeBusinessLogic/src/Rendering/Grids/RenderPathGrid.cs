using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
	/// <summary>
	/// Renders the path template.
	/// </summary>
	public class RenderPathGrid : RenderMenuGridBase
	{
		private ItemTemplate _itemTemplate;
		private string _itemTemplateName;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderPathGrid"/> class.
		/// </summary>
		/// <param name="host"></param>
		/// <param name="dispatcher">The dispatcher.</param>
		/// <param name="context">The rendering context.</param>
		/// <param name="inputOutputContexts"></param>
		public RenderPathGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
			: base(host, dispatcher, context, inputOutputContexts)
		{
		}

		protected override GridTemplate.GridTemplateType GridType
		{
			get { return GridTemplate.GridTemplateType.Navigation; }
		}

		/// <summary>
		/// Fills all values to be rendered from <paramref name="parameters"/>.
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		public override void FillFromParameters(StringStringDictionary parameters)
		{
			base.FillFromParameters(parameters);

			// get parameters here
			_itemTemplateName = parameters["item-template"];

			// check parameters
			if (string.IsNullOrEmpty(_itemTemplateName))
			{
				throw new RenderException(Resources.Str_RenderPathGrid_MissingValueForPathTemplateItemtemplate);
			}
		}

		/// <summary>
		/// Prepares data for rendering (fills <see cref="RenderGrid.Items"/>).
		/// </summary>
		protected override void PrepareRendering()
		{
			base.PrepareRendering();
            
			_itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Navigation);
			if (EmptyHelper.IsNullOrEmpty(_itemTemplate))
			{
				Log.LogWarning(string.Format(Resources.Str_RenderPathGrid_ItemTemplateForPathTemplateWasNotFound, _itemTemplateName));
			}

			Items.Clear();
			IEnumerable<WebPage> pages = Engine.NavigationPath;
			if(pages != null)
				foreach (WebPage page in pages)
				{
					if (WebPageManager.IsPageActive(page))
					{
						RenderGridItemValues item = GetPageMacros(page);
						Items.Add(item);
					}
				}
		}

		/// <summary>
		/// Formats an item from <see cref="RenderGrid.CurrentGridItem"/>.
		/// </summary>
		/// <returns>
		/// Formatted item.
		/// </returns>
		protected override string FormatGridItem()
		{
			// item template missing ? (a warning was written in PrepareRendering)
			if (_itemTemplate == null)
				return string.Empty;

			string tmpCode;
			if (CurrentGridItem != null)
			{
				tmpCode = _itemTemplate.TextCode;
				tmpCode = ProcessItemDataMacros(tmpCode, Context, _itemTemplate.EmptyItemCode);

				if (PlugIn != null)
					tmpCode = PlugIn.OnRenderMenuEntry(tmpCode, this);
			}
			else
				tmpCode = _itemTemplate.EmptyItemCode;

			return tmpCode;
		}
	
	}
}
