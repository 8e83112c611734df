/*
 * Exposes one simple CSS background-image field of an article's name/value storage to scripts. On
 * first access, CssBackgroundImageSelectSimpleController.GetModel parses the storage values for
 * the field name, and the model is cached. css and ToString render the rule through the model,
 * mapping image assets to working-copy paths via WebImageAssetScriptObject. The remaining
 * properties read parts of the model: attachment, image id, repeat, size and position. This model
 * offers no color property.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImageSimple;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleCssBackgroundImageSimpleScriptObject : BaseScriptObject
{
    private readonly ISimpleNameValueStorage _associatedObject;
    private readonly string _fieldName;
    private CssBackgroundImageSelectSimpleModel _model;

    internal WebArticleCssBackgroundImageSimpleScriptObject(RenderingContext renderingContext,
        ISimpleNameValueStorage associatedObject, string fieldName)
        : base(renderingContext)
    {
        _associatedObject = associatedObject;
        _fieldName = fieldName;
    }

    #region overrides

    public override string ToString() => css;

    #endregion

    public string css
    {
        get
        {
            var model = checkGet();
            // Without an image id the result is null. The cast throws InvalidCastException if the
            // storage is not a WebEntityBase.
            return string.IsNullOrEmpty(model.ImageObjectID)
                ? null
                : model.AsString(((WebEntityBase)_associatedObject).WebProject,
                    asset =>
                    {
                        var imgScript = new WebImageAssetScriptObject(RenderingContext, asset);
                        return imgScript.workingCopyPath;
                    });
        }
    }

    public string attachment => checkGet().Attachment;

    public string imageUrl => checkGet().ImageObjectID;

    public string repeat => checkGet().Repeat;

    public string size => checkGet().Size;

    public string position => checkGet().Position;

    /// <summary>
    /// The model is built on first use and then reused, so later edits to the storage values are
    /// not reflected here.
    /// </summary>
    private CssBackgroundImageSelectSimpleModel checkGet() =>
        _model ?? (_model = CssBackgroundImageSelectSimpleController.GetModel(_associatedObject.Values, _fieldName));
}
