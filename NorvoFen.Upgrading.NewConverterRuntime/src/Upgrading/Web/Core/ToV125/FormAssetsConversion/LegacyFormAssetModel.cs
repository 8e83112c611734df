/*
 * Plain data holders for a legacy form asset and its form fields, filled by
 * LegacyFormAssetController and carrying no logic of their own.
 */
using System.Collections.Generic;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.FormAssetsConversion {

    public class LegacyFormAssetModel {

        public string ActionUrl { get; set; }

        public string SuccessPageUrl { get; set; }

        public string ErrorPageUrl { get; set; }

        public string SuccessPageUrlTarget { get; set; }

        /// <summary>
        /// Set from an attribute on the root of the field XML, not from a table column; the same
        /// holds for ErrorPageUrlNoFollow.
        /// </summary>
        public bool SuccessPageUrlNoFollow { get; set; }

        public string ErrorPageUrlTarget { get; set; }

        public bool ErrorPageUrlNoFollow { get; set; }

        public string EMailAddress { get; set; }

        public string EMailSubject { get; set; }

        /// <summary>
        /// The loader assigns an array here, empty when the asset has no field XML.
        /// </summary>
        public IEnumerable<LegacyFormAssetElementModel> Elements { get; set; }

        public string GridTemplateName { get; set; }
    }

    public class LegacyFormAssetElementModel {

        public int ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Cast straight from the stored integer, so it may hold a value the enum does not name.
        /// </summary>
        public LegacyFormAssetElementType ElementType { get; set; }

        public string DefaultValue { get; set; }

        public int OrderPosition { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Holds the text of each values/value child, while Value holds only the single direct
        /// value child.
        /// </summary>
        public List<string> Values { get; set; }

        public string Value { get; set; }

        public string Attributes { get; set; }

        public bool IsMultiLine { get; set; }

        public bool IsRequired { get; set; }
    }

}
