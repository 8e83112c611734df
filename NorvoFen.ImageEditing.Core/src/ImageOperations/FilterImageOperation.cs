/*
 * Applies one of a fixed set of preset colour effects to an image and records the choice so it can
 * be replayed later. Apply stores the filter's name and internal name with the image size; Replay
 * reads the internal name back, looks it up in AllAvailableFilters and runs the same ApplyFilter
 * path, leaving the image untouched when nothing matches.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

using NorvoFen.ImageEditing.Core.Store;
using NorvoFen.ImageEffects;

namespace NorvoFen.ImageEditing.Core.ImageOperations
{
    public class FilterImageOperation : BaseImageOperation
    {
        public const string StaticInternalName = "filter";

        public FilterImageOperation(StoreController storeController) : base(storeController)
        {
        }

        public override String InternalName
        {
            get { return StaticInternalName; }
        }

        public override Boolean IsDimensionChanging
        {
            get { return false; }
        }

        /// <summary>
        /// A fresh array is built on each read, so changing its entries does not affect later
        /// reads. The first entry is the empty filter, whose internal name is its display name, the
        /// same value EmptyFilterInternalName returns.
        /// </summary>
        public static FilterInformation[] AllAvailableFilters
        {
            get
            {
                return new[] 
                {
                    new FilterInformation {Effect = VintageJsPresets.None, Name = VintageJsPresets.None.Name, InternalName = VintageJsPresets.None.Name, IsEmpty = true},
                    new FilterInformation {Effect = VintageJsPresets.BasicVintage, Name = VintageJsPresets.BasicVintage.Name, InternalName = VintageJsPresets.BasicVintage.InternalName, IsEmpty = false},
                    new FilterInformation {Effect = VintageJsPresets.Greenish, Name = VintageJsPresets.Greenish.Name, InternalName = VintageJsPresets.Greenish.InternalName, IsEmpty = false},
                    new FilterInformation {Effect = VintageJsPresets.Reddish, Name = VintageJsPresets.Reddish.Name, InternalName = VintageJsPresets.Reddish.InternalName, IsEmpty = false},
                    new FilterInformation {Effect = VintageJsPresets.Sepia, Name = VintageJsPresets.Sepia.Name, InternalName = VintageJsPresets.Sepia.InternalName, IsEmpty = false},
                    new FilterInformation {Effect = VintageJsPresets.Zeta01, Name = VintageJsPresets.Zeta01.Name, InternalName = VintageJsPresets.Zeta01.InternalName, IsEmpty = false}
                };
            }
        }

        public static String EmptyFilterInternalName
        {
            get { return VintageJsPresets.None.Name; }
        }

        /// <summary>
        /// An internal name that matches no entry returns the image unchanged; the empty filter
        /// does match and is still passed through ApplyFilter.
        /// </summary>
        public override Image Replay(Image image, bool useEmbeddedColorManagement, ImageOperationStoreInformation information)
        {
            var filterInformation = getFilterInformationByInternalName(ReadFilterInternalName(information));
            if (filterInformation == null)
                return image;

            return ApplyFilter(image, filterInformation.Effect, useEmbeddedColorManagement);
        }

        public override SortSuggestion SortSuggestion
        {
            get { return SortSuggestion.TypeOrder; }
        }

        /// <summary>
        /// By the usual CompareTo sign rule, filters sort before frame operations and after every
        /// other type, and compare equal among themselves.
        /// </summary>
        public override Int32 SortCompareTo(BaseImageOperation other)
        {
            if (other.GetType() == GetType())
                return 0;

            if (other.GetType() == typeof (FrameImageOperation))
                return -1;

            return 1;
        }

        public static Image ApplyFilter(Image image, VintageJsEffect effect, bool useEmbeddedColorManagement)
        {
            // Each call creates its own VintageJs calculator and returns only the image from its
            // result.
            var effectInput = new VintageJsInput() {Effect = effect, Image = image};

            var effectResult = new VintageJs().Calculate(effectInput, useEmbeddedColorManagement);
            return effectResult.Image;
        }

        public Image Apply(Image image, FilterInformation filterInformation, ImageOperationApplyStoreBehaviour storeOperation, bool useEmbeddedColorManagement)
        {
            //-----------------auf Historie setzen-------------------
            if (CheckStore(storeOperation))
            {
                // The filter-internalname key is the one ReadFilterInternalName reads during
                // replay; ToString with a culture on a string leaves the text unchanged.
                LastStoredOperation = StoreController.StoreImageOperation(new ImageOperationStoreInformation() {Operation = this}
                    .AddInfo("filter-name", filterInformation.Name.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("filter-internalname", filterInformation.InternalName.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("img-width", image.Width.ToString(CultureInfo.InvariantCulture))
                    .AddInfo("img-height", image.Height.ToString(CultureInfo.InvariantCulture))
                );
            }
            //-----------------Bildoperation ausführen-------------------
            if (WantApply(storeOperation))
            {
                return ApplyFilter(image, filterInformation.Effect, useEmbeddedColorManagement);
            }
            return image;
        }

        public static string ReadFilterInternalName(ImageOperationStoreInformation information)
        {
            return information.GetInfo("filter-internalname");
        }

        private static FilterInformation getFilterInformationByInternalName(string filterInternalName)
        {
            // Matching is ordinal and case-sensitive, and the first match wins.
            return AllAvailableFilters.FirstOrDefault(filter => String.Equals(filterInternalName, filter.InternalName));
        }
    }

    public class FilterInformation
    {
        public String Name { get; set; }
        public String InternalName { get; set; }
        public Boolean IsEmpty { get; set; }
        public VintageJsEffect Effect { get; set; }

        /// <summary>
        /// Copies the strings and flag and clones Effect when present; a null Effect stays null.
        /// </summary>
        public FilterInformation Clone()
        {
            return new FilterInformation()
            {
                Name = Name,
                InternalName = InternalName,
                IsEmpty = IsEmpty,
                Effect = (VintageJsEffect) Effect?.Clone()
            };
        }
    }
}
