/*
 * Attribute placed on a field, such as an enum member, carrying an image key string. GetImageKey
 * and GetAttribute find the field whose name equals value.ToString() on the value's type and read
 * the first ImageKeyAttribute from it.
 */
using System;

namespace NorvoFen.RuntimeBase.Code.Sys
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class ImageKeyAttribute : Attribute
    {
        #region Constructor
        public ImageKeyAttribute(string imageKey)
        {
            ImageKey = imageKey;
        }
        #endregion

        #region Protected Members, Fields and Properties


        public string ImageKey
        {
            get;
            private set;
        }
        #endregion

        #region Static Members, Fields and Properties
        /// <summary>
        /// Returns null when the field has no ImageKeyAttribute.
        /// </summary>
        public static string GetImageKey(object value)
        {
            var attribute = ImageKeyAttribute.GetAttribute(value);
            if (attribute != null)
            {
                return attribute.ImageKey;
            }
            return null;
        }

        public static ImageKeyAttribute GetAttribute(object value)
        {
            // The value must be non-null, and its ToString must name a field of its type;
            // otherwise GetField yields null and the next call throws.
            var t = value.GetType();
            var fi = t.GetField(value.ToString());
            var attribs = (ImageKeyAttribute[])fi.GetCustomAttributes(typeof(ImageKeyAttribute), false);
            // AllowMultiple is false, so there is at most one attribute and the first entry is
            // taken.
            if (attribs != null && attribs.Length > 0)
            {
                return attribs[0];
            }
            return null;
        }
        #endregion
    }
}
