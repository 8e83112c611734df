/*
 * Holds the colors, fonts, separator image, sizes, padding and skin element name that describe
 * text tabs, and can produce a copy that differs only in GlobalAlignment. CloneSetGlobalAlignment
 * builds on the private Clone, so callers get a variant without changing the instance they started
 * from.
 */
using System.Drawing;
namespace SolsaRel.Specialized.TextTabs
{

   public class TextTabsDimensions
   {

      public TextTabAlignment GlobalAlignment { get; set; }
      public Color BackColor { get; set; }
      public Color SelectedBackColor { get; set; }
      public Color HoverBackColor { get; set; }
      public Color SeparatorColor { get; set; }
      public Color SelectedNormalTextColor { get; set; }
      public Color SelectedHoverTextColor { get; set; }
      public Color UnselectedNormalTextColor { get; set; }
      public Color UnselectedHoverTextColor { get; set; }
      public Font Font { get; set; }
      public Font CheckedFont { get; set; }
      public Image SeparatorImage { get; set; }
      public int GlobalHeight { get; set; }
      public int GlobalPaddingX { get; set; }
      public int SelectedHeight { get; set; }
      public int SelectedPaddingX { get; set; }
      public int SelectedWidth { get; set; }
      public int ItemSeparatorDistanceX { get; set; }
      public string SkinElementName { get; set; }
      public bool AllowMoreHoverStyles { get; set; }

      /// <summary>
      /// Copies every property through Clone, then overwrites only GlobalAlignment on the copy. The
      /// receiver keeps its own alignment, so one shared instance can feed several differently
      /// aligned variants.
      /// </summary>
      public TextTabsDimensions CloneSetGlobalAlignment(TextTabAlignment alignment)
      {
         var clone = Clone();
         clone.GlobalAlignment = alignment;
         return clone;
      }

      /// <summary>
      /// Makes a shallow copy. Color and int values are copied, but the clone refers to the same
      /// Font, CheckedFont and SeparatorImage objects as the source. Disposing one of these objects
      /// therefore affects both instances.
      /// </summary>
      private TextTabsDimensions Clone()
      {
         // Every property has to be listed in this initializer. A property added to the class but
         // left out here takes its default in the clone, such as 0, null or an empty Color.
         var clone = new TextTabsDimensions
                        {
                           GlobalAlignment = GlobalAlignment,
                           BackColor = BackColor,
                           SelectedBackColor = SelectedBackColor,
                           HoverBackColor = HoverBackColor,
                           SeparatorColor = SeparatorColor,
                           SelectedNormalTextColor = SelectedNormalTextColor,
                           SelectedHoverTextColor = SelectedHoverTextColor,
                           UnselectedNormalTextColor = UnselectedNormalTextColor,
                           UnselectedHoverTextColor = UnselectedHoverTextColor,
                           Font = Font,
                           CheckedFont = CheckedFont,
                           SeparatorImage = SeparatorImage,
                           GlobalHeight = GlobalHeight,
                           GlobalPaddingX = GlobalPaddingX,
                           SelectedHeight = SelectedHeight,
                           SelectedPaddingX = SelectedPaddingX,
                           AllowMoreHoverStyles = AllowMoreHoverStyles,
                           SelectedWidth = SelectedWidth,
                           ItemSeparatorDistanceX = ItemSeparatorDistanceX,
                           SkinElementName = SkinElementName
                        };

         return clone;
      }
   }
}
