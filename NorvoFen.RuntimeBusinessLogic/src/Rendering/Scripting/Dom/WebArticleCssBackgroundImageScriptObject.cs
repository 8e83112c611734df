/*
 * Exposes one CSS background-image field of an article's name/value storage to scripts. On the
 * first property read, CssBackgroundImageSelectController.GetModel parses the storage values for
 * the given field name, and the resulting model is cached. The css property and ToString render
 * the full rule through the model, turning image assets into working-copy paths via
 * WebImageAssetScriptObject. The other properties return single parts of the model: attachment,
 * color, image id, repeat, size and position.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleCssBackgroundImageScriptObject : BaseScriptObject
{
    private readonly ISimpleNameValueStorage _associatedObject;
    private readonly string _fieldName;
    private CssBackgroundImageSelectModel _model;

    internal WebArticleCssBackgroundImageScriptObject(RenderingContext renderingContext,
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
            // Without an image id the result is null, even when color or other parts are set. The
            // cast requires the storage to be a WebEntityBase and throws InvalidCastException
            // otherwise.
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

    public string color => checkGet().Color;

    public string imageUrl => checkGet().ImageObjectID;

    public string repeat => checkGet().Repeat;

    public string size => checkGet().Size;

    public string position => checkGet().Position;

    /// <summary>
    /// The model is built once and then reused, so later edits to the storage values are not seen
    /// by this instance.
    /// </summary>
    private CssBackgroundImageSelectModel checkGet() =>
        _model ?? (_model = CssBackgroundImageSelectController.GetModel(_associatedObject.Values, _fieldName));
}
