/*
 * Wraps a list of shop legal entities for scripts and finds an entity by language code. Null
 * entries are skipped, and each remaining entity becomes a ShopLegalEntityModelScriptObject in a
 * fixed snapshot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class ShopLegalEntityModelCollectionScriptObject : BaseCollectionScriptObject
    {
        private readonly List<ShopLegalEntityModel> _associatedObject;

        internal ShopLegalEntityModelCollectionScriptObject(RenderingContext renderingContext, List<ShopLegalEntityModel> associatedObject)
            : base(convertArray(renderingContext, associatedObject))
        {
            _associatedObject = associatedObject;
        }

        private static IList convertArray(RenderingContext renderingContext, IEnumerable<ShopLegalEntityModel> associatedObject)
        {
            ArrayList ret = new ArrayList();
            if (associatedObject != null)
            {
                // Because null entries are dropped, item indexes count only non-null entities; a
                // null list gives an empty collection.
                foreach (ShopLegalEntityModel item in associatedObject.Where(a => a != null))
                {
                    if (item != null)
                    {
                        ret.Add(new ShopLegalEntityModelScriptObject(renderingContext, item));
                    }
                }
            }
            return ret;
        }

        public ShopLegalEntityModelScriptObject item(int index)
        {
            return (ShopLegalEntityModelScriptObject)GetItem(index);
        }

        public ShopLegalEntityModelScriptObject byLanguageCode(string languageCode)
        {
            // Returns null for a null or empty code and when nothing matches. Otherwise it returns
            // the first entity, in list order, whose languageCode matches by EqualsNoCase, so when
            // two entities share a language the earlier one wins.
            return !string.IsNullOrEmpty(languageCode) ? Cast<ShopLegalEntityModelScriptObject>().FirstOrDefault(le => le.languageCode.EqualsNoCase(languageCode)) : null;
        }
    }
}
