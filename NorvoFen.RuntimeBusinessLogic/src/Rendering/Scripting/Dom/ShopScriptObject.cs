/*
 * Gives scripts access to the online shop: whether it is active, its API key, its legal entities,
 * backend settings and option values. Each member resolves the ShopContext from the rendering
 * context anew and builds a new controller for the call, so nothing is cached. When no ShopContext
 * exists, the members fall back to false, null, empty collections, default settings or the
 * caller's fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class ShopScriptObject : BaseScriptObject
    {
        internal ShopScriptObject(RenderingContext renderingContext) : base(renderingContext)
        {
        }

	    private ShopContext shopContext => RenderingContext?.Shared?.RenderingCentral.RenderEngineContext?.ShopContext;

        public bool active => shopContext != null && new ShopSettingsController(shopContext).WantOnlineShop;

        public string apiKey => shopContext != null ? new ShopSettingsController(shopContext).ServerApiKey : null;


        public ShopLegalEntityModelCollectionScriptObject legalEntities
        {
            get
            {
                try
                {
                    // With no shop context an empty list is wrapped, so scripts can still read
                    // count as 0.
                    return shopContext == null
                        ? new ShopLegalEntityModelCollectionScriptObject(RenderingContext, new List<ShopLegalEntityModel>())
                        : new ShopLegalEntityModelCollectionScriptObject(RenderingContext, new ShopLegalEntityController(shopContext).GetAll().ToList());
                }
                catch (Exception e)
                {
                    LogAndTraceHelper.LogWarn("!!!!!");
                    LogAndTraceHelper.LogWarn(e, e.Message);
                    // The exception is logged as warnings and then rethrown with its stack trace
                    // intact.
                    throw;
                }
            }
        }


        public ShopBackendSettingsScriptObject backendSettings
        {
            get
            {
                return shopContext == null
                        ? new ShopBackendSettingsScriptObject(RenderingContext, new ShopBackendSettings())
                        : new ShopBackendSettingsScriptObject(RenderingContext, new ShopBackendSettingsController(shopContext).GetSettings());
            }
        }





        public object value(string key, object fallBack = null)
        {
            // An inactive shop returns fallBack untouched, without the type conversion applied
            // below.
            if (!active || shopContext == null)
            {
                return fallBack;
            }

            var controller = new ShopOptionValueController(shopContext);
            var val = controller.GetValue(key, null, true);
            // The fallback replaces only a null stored value, and either one passes through
            // GetAsRealType.
            return WebArticleScriptObjectTypeHelper.GetAsRealType(val ?? fallBack);
        }
    }
}
