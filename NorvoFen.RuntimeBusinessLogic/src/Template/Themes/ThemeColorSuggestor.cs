/*
 * Suggests new colors for a theme's color items. Root items, those without a parent, receive one
 * random color each, which is combined with the item's current value. The tree is then walked from
 * the roots downward, and each unprotected child is rebuilt from its parent's calculated color.
 * The child's inheritance info chooses RGB, HSB or HSL and either percentage or delta factors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RalvenorColorEngine;
using RalvenorColorEngine.Colors;

namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
	public static class ThemeColorSuggestor
	{
		/// <summary>
		/// Each access returns a new object. Its Count of 20 is replaced by the number of root
		/// items when colors are generated.
		/// </summary>
		public static RandomColorGenerationInformation StandardRandomColorGenerationInformation
		{
			get
			{
				RandomColorGenerationInformation i = new RandomColorGenerationInformation();

				i.Count = 20;
				i.MainAngle.Randomize = true;
				i.MainAngle.Lower = 15;
				i.DeltaAngle.Randomize = true;
				i.Saturation.Randomize = true;
				i.Light.Randomize = true;

				return i;
			}
		}

		public static void SuggestColors(Theme theme, RandomColorGenerationInformation options)
		{
			ThemeItemCollection colors = theme.Configuration.AllItems.GetAllItemsWithType(ThemeItemType.Color);
            // Roots are regenerated first so that every child is later derived from its parent's
            // new value.
            var rootItems = GetRootItems(colors);
            var newRootColors = doGenerateNewRootColors(rootItems, options);

			applychildColors(newRootColors, colors);
		}

		private static IEnumerable<ThemeItem> doGenerateNewRootColors(IEnumerable<ThemeItem> rootColors, RandomColorGenerationInformation options)
		{
			RandomColorGenerationInformation info = options;
			ThemeItemCollection rootItems = new ThemeItemCollection(rootColors);
			// Count is set to the root count so that result.Colors[i] pairs with rootItems[i].
			info.Count = rootItems.Count;

			RandomColorGenerationResult result = new RandomColorGenerator().GenerateColors(info);

			for (int i = 0; i < rootItems.Count; i++)
			{
				ThemeItem item = rootItems[i];
				// Protected items and "transparent" keep their value, but their random color slot
				// is still used up. An item with a value uses that value as the reference color; a
				// null value uses only the random color.
				if (!item.IsProtected && item.Value != "transparent")
				{
					Color newColor;
					if (item.Value != null)
					{
						Color referenceColor = ColorTranslator.FromHtml(item.Value);
						newColor = coreGenerateColor(result.Colors[i], referenceColor, item.GetParentPercentageInherit(3));
					}
					else
					{
						newColor = coreGenerateColor(result.Colors[i], item.GetParentPercentageInherit(3));
					}
					item.Value = ColorTranslator.ToHtml(newColor);
				}
			}

			return rootItems;
		}

		/// <summary>
		/// Works depth first: the direct children of each item are updated, then the method
		/// recurses into those children. The walk stops at items that have no children. Protected
		/// children are not changed, but their own children are still visited.
		/// </summary>
		private static void applychildColors(IEnumerable<ThemeItem> colors, List<ThemeItem> allColors)
		{
			foreach (ThemeItem colorItem in colors)
			{
				ThemeItem[] childItems = GetChildItems(colorItem, allColors);
				foreach (ThemeItem childItem in childItems)
				{
					doApplyChildColor(colorItem, childItem);
				}
				applychildColors(childItems, allColors);
			}
		}

		internal static string CalculateValue(ThemeItem colorItem)
		{
			// Root items return their stored Value. A child derives its color from the parent's
			// CalculatedValue through its inheritance info.
			if (colorItem.HasParent)
			{
				Color parentColor = ColorTranslator.FromHtml(colorItem.ParentItem.CalculatedValue);
				ThemeItem.ParentInheritInfo infos = colorItem.GetParentPercentageInherit(3);
				Color newColor = coreGenerateColor(parentColor, infos);
				return ColorTranslator.ToHtml(newColor);
			}
			return colorItem.Value;
		}

        private static void doApplyChildColor(ThemeItem colorItem, ThemeItem childColorItem)
        {
            if (!childColorItem.IsProtected)
            {
                // The child is computed from the parent's CalculatedValue, not its raw Value.
                Color parentColor = ColorTranslator.FromHtml(colorItem.CalculatedValue);
                ThemeItem.ParentInheritInfo infos = childColorItem.GetParentPercentageInherit(3);
                Color newChildColor = coreGenerateColor(parentColor, infos);
                childColorItem.Value = ColorTranslator.ToHtml(newChildColor);
            }
        }

        /// <summary>
        /// RGB ignores the reference color. HSB and HSL take any component whose factor is zero
        /// from the reference color. An unknown inheritance type throws.
        /// </summary>
        private static Color coreGenerateColor(Color color, Color referenceColor, ThemeItem.ParentInheritInfo infos)
		{
			switch (infos.InheritanceType)
			{
				case ParentInheritanceType.RGB:
					return coreGenerateRgbColor(color, infos.Factors, infos.ParentMode);
				case ParentInheritanceType.HSB:
					return coreGenerateHsbColor(color, referenceColor, infos.Factors, infos.ParentMode);
				case ParentInheritanceType.HSL:
					return coreGenerateHslColor(color, referenceColor, infos.Factors, infos.ParentMode);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private static Color coreGenerateColor(Color color, ThemeItem.ParentInheritInfo infos)
		{
			switch (infos.InheritanceType)
			{
				case ParentInheritanceType.RGB:
					return coreGenerateRgbColor(color, infos.Factors, infos.ParentMode);
				case ParentInheritanceType.HSB:
					// Passing the same color as the reference means a zero factor keeps the
					// parent's own component.
					return coreGenerateHsbColor(color, color, infos.Factors, infos.ParentMode);
				case ParentInheritanceType.HSL:
					return coreGenerateHslColor(color, color, infos.Factors, infos.ParentMode);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private static Color coreGenerateRgbColor(Color color, IList<int> factors, ParentMode parentMode)
		{
			switch (parentMode)
			{
				// Multiplies each channel by its factor divided by 100, then clamps the result to
				// 0..255. For example, R=200 with factor 50 gives 100, and with factor 150 gives
				// 300, which clamps to 255. In RGB a factor of 0 yields 0.
				case ParentMode.PERCENTAGE:

					double rFac = factors[0] / 100.0;
					double gFac = factors[1] / 100.0;
					double bFac = factors[2] / 100.0;

					return Color.FromArgb(Math.Max(0, Math.Min(255, (int)(color.R * rFac))),
										  Math.Max(0, Math.Min(255, (int)(color.G * gFac))),
										  Math.Max(0, Math.Min(255, (int)(color.B * bFac))));
				// Adds the factor to each channel, then clamps. For example, R=200 plus 80 gives
				// 255.
				case ParentMode.DELTA:

					int rDelta = factors[0];
					int gDelta = factors[1];
					int bDelta = factors[2];

					return Color.FromArgb(Math.Max(0, Math.Min(255, color.R + rDelta)),
										  Math.Max(0, Math.Min(255, color.G + gDelta)),
										  Math.Max(0, Math.Min(255, color.B + bDelta)));
				default:
					throw new ArgumentOutOfRangeException("parentMode");
			}
		}

		private static Color coreGenerateHsbColor(Color color, Color referenceColor, IList<int> factors, ParentMode parentMode)
		{
			switch (parentMode)
			{
				case ParentMode.PERCENTAGE:
				{
					double hFac = factors[0] / 100.0;
					double sFac = factors[1] / 100.0;
					double bFac = factors[2] / 100.0;

					HsbColor src = HsbColor.FromColor(color);
					HsbColor referenceSrc = HsbColor.FromColor(referenceColor);
					// Hue is clamped to 0..360, and saturation and brightness to 0..100. For
					// example, hue 200 with factor 50 gives 100.
					HsbColor dest = new HsbColor(Math.Max(0, Math.Min(360, (int)(src.Hue * hFac))),
												 Math.Max(0, Math.Min(100, (int)(src.Saturation * sFac))),
												 Math.Max(0, Math.Min(100, (int)(src.Brightness * bFac))));

					// In HSB and HSL a zero factor means "take the reference component" rather
					// than "multiply by zero".
					if (hFac == 0)
					{
						dest.Hue = referenceSrc.Hue;
					}

					if (sFac == 0)
					{
						dest.Saturation = referenceSrc.Saturation;
					}

					if (bFac == 0)
					{
						dest.Brightness = referenceSrc.Brightness;
					}

					return dest.ToColor();
				}
				case ParentMode.DELTA:
				{
					int hDelta = factors[0];
					int sDelta = factors[1];
					int bDelta = factors[2];

					HsbColor src = HsbColor.FromColor(color);
					HsbColor referenceSrc = HsbColor.FromColor(referenceColor);
					// In HSB delta mode the hue is clamped, not wrapped. For example, 350 plus 20
					// stays at 360.
					HsbColor dest = new HsbColor(Math.Max(0, Math.Min(360, src.Hue + hDelta)),
												 Math.Max(0, Math.Min(100, src.Saturation + sDelta)),
												 Math.Max(0, Math.Min(100, src.Brightness + bDelta)));

					if (hDelta == 0)
					{
						dest.Hue = referenceSrc.Hue;
					}

					if (sDelta == 0)
					{
						dest.Saturation = referenceSrc.Saturation;
					}

					if (bDelta == 0)
					{
						dest.Brightness = referenceSrc.Brightness;
					}

					return dest.ToColor();
				}
				default:
					throw new ArgumentOutOfRangeException("parentMode");
			}
		}

		private static Color coreGenerateHslColor(Color color, Color referenceColor, IList<int> factors, ParentMode parentMode)
		{
			switch (parentMode)
			{
				case ParentMode.PERCENTAGE:
				{
					double hFac = factors[0] / 100.0;
					double sFac = factors[1] / 100.0;
					double lFac = factors[2] / 100.0;

					HslColor src = HslColor.FromColor(color);
					HslColor referenceSrc = HslColor.FromColor(referenceColor);
					HslColor dest = new HslColor(Math.Max(0, Math.Min(360, (int)(src.Hue * hFac))),
												 Math.Max(0, Math.Min(100, (int)(src.Saturation * sFac))),
												 Math.Max(0, Math.Min(100, (int)(src.Light * lFac))));

					if (hFac == 0)
					{
						dest.Hue = referenceSrc.Hue;
					}

					if (sFac == 0)
					{
						dest.Saturation = referenceSrc.Saturation;
					}

					if (lFac == 0)
					{
						dest.Light = referenceSrc.Light;
					}

					return dest.ToColor();
				}
				case ParentMode.DELTA:
				{
					int hDelta = factors[0];
					int sDelta = factors[1];
					int lDelta = factors[2];

					HslColor src = HslColor.FromColor(color);
					HslColor referenceSrc = HslColor.FromColor(referenceColor);
					HslColor dest = new HslColor(Math.Max(0, Math.Min(360, src.Hue + hDelta)),
												 Math.Max(0, Math.Min(100, src.Saturation + sDelta)),
												 Math.Max(0, Math.Min(100, src.Light + lDelta)));

					// In HSL delta mode the hue wraps around instead. For example, 350 plus 20
					// becomes 10, and 10 minus 30 becomes 340.
					if ((src.Hue + hDelta) > 360)
					{
						dest.Hue = (src.Hue + hDelta) - 360;
					}

					if ((src.Hue + hDelta) < 0)
					{
						dest.Hue = (src.Hue + hDelta) + 360;
					}

					// When lightness reaches 99 or more, it is recomputed using only the delta
					// divided by 1.2. For example, light 85 plus 15 reaches 100 and becomes 85 +
					// 12.5, truncated to 97.
					if (dest.Light >= 99)
					{
						dest.Light = (int)Math.Min(100, src.Light + (lDelta / 1.2));
					}

					// These reference overrides run last, so they replace the wrapped hue and the
					// lightness adjustment when the matching delta is zero.
					if (hDelta == 0)
					{
						dest.Hue = referenceSrc.Hue;
					}

					if (sDelta == 0)
					{
						dest.Saturation = referenceSrc.Saturation;
					}

					if (lDelta == 0)
					{
						dest.Light = referenceSrc.Light;
					}

					return dest.ToColor();
				}
				default:
					throw new ArgumentOutOfRangeException("parentMode");
			}
		}

		internal static ThemeItem[] GetChildItems(ThemeItem themeItem, System.Collections.Generic.List<ThemeItem> allThemeItems)
		{
		    // Direct children are the items whose ParentUniqueID equals this item's UniqueID. Only
		    // items in the given list, here the color items, are searched.
		    Predicate<ThemeItem> p = x => x.ParentUniqueID == themeItem.UniqueID;
			var childItems = allThemeItems.FindAll(p);

			return new ThemeItemCollection(childItems).ToArray();
		}

		internal static System.Collections.Generic.IEnumerable<ThemeItem> GetRootItems(System.Collections.Generic.List<ThemeItem> allThemeItems)
		{
			// Roots are all items for which HasParent is false.
			Predicate<ThemeItem> p = x => x.HasParent == false;
			var rootItems = allThemeItems.FindAll(p);
			return new ThemeItemCollection(rootItems).ToArray();
		}
	}
}
