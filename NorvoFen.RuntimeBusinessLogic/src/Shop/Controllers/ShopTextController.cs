/*
 * Builds one view row per known shop text key, so stored texts whose key is not among the known
 * keys are left out. Each key is matched case-insensitively to a stored record, or else paired
 * with a new, unsaved model. The value is read in the default legal entity's language, and the
 * known default is used when that value is empty. A plain-text excerpt and a search string are
 * derived from the result.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers
{
	public sealed class ShopTextController : LocalBaseController<ShopTextModel>
	{
		public ShopTextController(ShopContext context) : base(context, true, true, true)
		{
		}

		public ShopTextViewModel[] GetAllTexts()
		{
			var result = new List<ShopTextViewModel>();
			var knowns = KnownShopTextHelper.GetAllInfos(Context.Project.Context.GlobalFolderEnvironment);
			var models = GetAll();
			var defaultLanguageCode = new ShopLegalEntityController(this.Context).DefaultLanguageCode;
			foreach(var known in knowns)
			{
				// Keys are matched without regard to case, so a stored "Cart.Title" pairs with the
				// known "cart.title".
				var model = models.FirstOrDefault(x => ZetaLongPaths.ZlpExtensions.EqualsNoCase(x.Key, known.Key));
				if (model == null)
				{
					model = new ShopTextModel
					{
						Key = known.Key,
					};
				}
				var textModel = model;
				var defaultEntity = new ShopLegalEntityController(this.Context).GetDefaultEntity();
				var multi = textModel.ToMultiLanguageText(this.Context);
				// The stored value is read for the default entity's LanguageCode. The fallback on
				// the next lines instead uses DefaultLanguageCode from a separate controller.
				var valueFromDB = multi["Value"][defaultEntity.LanguageCode].Text;
				var valueFull = valueFromDB;
				// Both null and empty stored values fall back to the known default, so ValueFromDB
				// can differ from ValueFullIntelli.
				if (string.IsNullOrEmpty(valueFull))
				{
					valueFull = known.GetDefaultValue(defaultLanguageCode);
				}
				var p = NorvoFen.RuntimeBase.Sys.ProducerStringHelper.MakePureTextFromHtmlForExcerpts(valueFull);
				// The excerpt is cut to 100 characters with "…" appended. The filter string joins
				// the key, the description and the plain text with spaces.
				var view = new ShopTextViewModel
				{
					Info = known,
					Model = textModel,
					Category = known.Category,
					Name = known.Description,
					ValueExcerpt = p.SubstringIntelligent(100, "…"),
					ValueFullIntelli = valueFull?.Trim(),
					ValueFromDB = valueFromDB,
					ValueDefault = known.GetDefaultValue(defaultLanguageCode),
					FilterSearchString = textModel.Key + " " + known.Description + " " + p,
				};
				result.Add(view);
			}
			return result.ToArray();
		}
	}
}
