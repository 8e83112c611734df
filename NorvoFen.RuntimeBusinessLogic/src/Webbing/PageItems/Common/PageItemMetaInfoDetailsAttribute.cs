/*
 * Marks enum members with per-value page item details, which Get reads back by reflection. When a
 * member carries no such attribute, Get falls back to a fresh default instance.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class PageItemMetaInfoDetailsAttribute : Attribute
    {
        public PageItemMetaInfoDetailsAttribute()
        {
            // Defaults to true, so the fallback instance from Get reports that fields are allowed.
            CanHaveFields = true;
        }

        public bool CanHaveFields { get; set; }

        public string FormatStringFieldName { get; set; }

        public string InternalInformation { get; set; }

        public static PageItemMetaInfoDetailsAttribute Get(Enum value)
        {
            Type type = value.GetType();
            System.Reflection.FieldInfo fi = type.GetField(value.ToString());
            PageItemMetaInfoDetailsAttribute[] attrs =
                (PageItemMetaInfoDetailsAttribute[]) fi.GetCustomAttributes(
                    typeof (PageItemMetaInfoDetailsAttribute), false);

            return (attrs.Length > 0) ? attrs[0] : new PageItemMetaInfoDetailsAttribute();
        }
    }
}
