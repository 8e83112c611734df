/*
 * Sets up new shipment cost ranges and formats them for display. Initialize looks at the costs of
 * the same kind already in the parent set and continues after the last one. The new range starts
 * where that one ends, has the same width and, for absolute amounts, costs one unit more. With no
 * such cost it gets a fixed 0 to 5 range costing 10. ToViewModel turns a cost into display
 * strings, with the currency of the parent set's legal entity. Both methods accept only the
 * price-based and weight-based kinds and throw on any other.
 */
using Ralvenor.VoyagerLibrary.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Helper;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ViewModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    public static class ShopShipmentCostModelExtensions
    {
        public static ShopShipmentCostModel Initialize(
            this ShopShipmentCostModel model,
            ShopShipmentCostKind kind,
            ShopShipmentCostSetModel parent,
            WebProject project)
        {
            // A null cost list leaves sameKind null, so count becomes 0 and last null, which
            // selects the starting range.
            var sameKind = parent.ShipmentCosts?.Where(s => s.Kind == kind).ToList();
            int count = sameKind?.Count ?? 0;
            model.Kind = kind;
            model.IsActive = true;
            model.ShipmentCostSet = parent;
            // A parent without an Id gives 0.
            model.ShipmentCostSetId = parent.Id.GetValueOrDefault();
            // The last range is the one with the highest EndWeight, for both kinds. Among equal
            // weights the stable sort keeps list order, so it is the last of them.
            var last = sameKind?.OrderBy(c => c.EndWeight).LastOrDefault();
            switch (kind)
            {
                case ShopShipmentCostKind.PriceBased:
                    // With two price ranges already present, the new one is "Preisbereich 3".
                    model.Name = $"Preisbereich {count + 1}";
                    if (last == null)
                    {
                        model.StartOrderPrice = 0m;
                        model.EndOrderPrice = 5m;
                        model.Amount = 10m;
                        model.AmountMode = ShopAmountMode.Absolute;
                    }
                    else
                    {
                        model.StartOrderPrice = last.EndOrderPrice;
                        // The width is repeated, so a last range of 5 to 15 gives 15 to 25.
                        model.EndOrderPrice = last.EndOrderPrice + (last.EndOrderPrice - last.StartOrderPrice);
                        model.AmountMode = last.AmountMode;
                        // In percentage mode Amount is not set here and keeps whatever the model
                        // already held.
                        if (model.AmountMode == ShopAmountMode.Absolute)
                        {
                            model.Amount = last.Amount + 1m; // increase by one currency unit
                        }
                    }
                    break;
                case ShopShipmentCostKind.WeightBased:
                    model.Name = $"Gewichtsbereich {count + 1}";
                    if (last == null)
                    {
                        model.StartWeight = 0m;
                        model.EndWeight = 5m;
                        model.Amount = 10m;
                        model.AmountMode = ShopAmountMode.Absolute;
                    }
                    else
                    {
                        model.StartWeight = last.EndWeight;
                        // A last range of 0 to 5 kg gives 5 to 10 kg.
                        model.EndWeight = last.EndWeight + (last.EndWeight - last.StartWeight);
                        model.AmountMode = last.AmountMode;
                        if (model.AmountMode == ShopAmountMode.Absolute)
                        {
                            model.Amount = last.Amount + 1m; // increase by one currency unit
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
            }
            return model;
        }

        public static ShopShipmentCostViewModel ToViewModel(
            this ShopShipmentCostModel model,
            WebProject project)
        {
            // ShipmentCostSet and its LegalEntity must be loaded, because a null in either throws
            // here.
            string curCode = model.ShipmentCostSet.LegalEntity.CurrencyCode;

            var result = new ShopShipmentCostViewModel
            {
                Model = model,
                Name = model.Name,
                Kind = model.Kind.GetEnumDescription(true),
                IsActive = (model.IsActive ? "✓" : "—"),
                Amount = (model.IsFreeShipping ? "Kostenlos" : 
                                  model.AmountMode == ShopAmountMode.Absolute ? 
                                      model.Amount.FormatCurrency() + " " + curCode :
                                      model.Amount.FormatPercentage() + "%")
            };

            // The range text uses the start and end of the cost's own kind: with the currency code
            // for price ranges and in kg for weight ranges.
            switch (model.Kind)
            {
                case ShopShipmentCostKind.PriceBased:
                    result.Value = $"{model.StartOrderPrice.FormatCurrency()} {curCode} → {model.EndOrderPrice.FormatCurrency()} {curCode}";
                    break;
                case ShopShipmentCostKind.WeightBased:
                    result.Value = $"{model.StartWeight.FormatWeight()} kg → {model.EndWeight.FormatWeight()} kg";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return result;
        }
    }
}
