using NorvoFen.PlugInConnector;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Grids
{
    /// <summary>
    /// Renders the navigation path as a grid: one entry per active page, each formatted through a
    /// navigation item template.
    /// </summary>
    public class RenderPathGrid : RenderMenuGridBase
    {
        #region Fields

        /// <summary>
        /// Resolved from _itemTemplateName in PrepareRendering, so FillFromParameters must run
        /// before it.
        /// </summary>
        private ItemTemplate _itemTemplate;
        private string _itemTemplateName;

        #endregion

        #region Constructor

        public RenderPathGrid(RenderDispatcher dispatcher, RenderingContext context)
            : base(dispatcher, context)
        {
        }

        #endregion

        #region Overridden base methods

        /// <summary>
        /// A null or empty "item-template" value stops rendering with a RenderException; base
        /// parameters are applied first.
        /// </summary>
        public override void FillFromParameters(StringStringDictionary parameters)
        {
            // handle default parameters (they were not directly assigned to properties)
            base.FillFromParameters(parameters);

            // now handle additional ones
            _itemTemplateName = parameters["item-template"];

            // is it empty ?
            if (string.IsNullOrEmpty(_itemTemplateName))
                // throw a RenderException
                throw new RenderException(Page, Resources.Str_RenderPathGrid_MissingValueForPathTemplateItemtemplate);
        }

        /// <summary>
        /// Items is cleared before refilling, so repeated calls do not duplicate entries. Pages
        /// keep path order, inactive ones are skipped, and a null path leaves Items empty.
        /// </summary>
        protected override void PrepareRendering()
        {
            // call base method first
            base.PrepareRendering();

            // set ItemTemplate
            _itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Navigation);

            // item template missing ?
            if (DBObjectBase.IsNullOrEmpty(_itemTemplate))
                // write a warning
                Log.LogWarning(string.Format(Resources.Str_RenderPathGrid_ItemTemplateForPathTemplateWasNotFound,
                                         _itemTemplateName));

            // fill Items
            Items.Clear();

            // get NavigationPath
            WebPageCollection pages = Engine.NavigationPath;

            // all found ?
            if (pages != null)
                // loop
                foreach (WebPage page in pages)
                    // is page active ?
                    if (WebProject.PageManager.IsPageActive(page))
                    {
                        // create render grid item
                        RenderGridItemValues item = RenderGrid.GetPageMacros(page);

                        // set render grid item
                        Items.Add(item);
                    }
        }

        /// <summary>
        /// Each stage gets the previous stage's output: item macros, then plug-in, then extender,
        /// so the extender sees what the plug-in returned. Without a current item the empty-item
        /// code is returned unprocessed.
        /// </summary>
        protected override string FormatGridItem()
        {
            // item template missing ? (a warning was written in PrepareRendering)
            if (_itemTemplate == null)
                return string.Empty;

            // get content (will be processed later on)
            string content;

            // is there something to process ?
            if (CurrentGridItem != null)
            {
                // get value from item template first
                content = _itemTemplate.TextCode;
                // complete item data macros
                content = ProcessItemDataMacros(content, Context, _itemTemplate.EmptyItemCode);
                // plug-in present ?
                if (PlugIn != null)
                    // obtain content from plug-in
                    content = PlugIn.OnRenderMenuEntry(content, this);
                // extender present ?
                IRenderingPipelineExtender extender = PipelineExtender;
                // PipelineExtender is read once, so the check and the call use the same instance.
                if (extender != null)
                    // obtain content from extender
                    content = extender.OnRenderItem(content, "OnRenderMenuEntry", this);
            }
            else
            {
                // get value from item template first
                content = _itemTemplate.EmptyItemCode;
            }

            // return it
            return content;
        }

        protected override GridTemplate.GridTemplateType GridType
        {
            get { return GridTemplate.GridTemplateType.Navigation; }
        }

        #endregion
    }
}
