/*
 * Reads per-member metadata that an enum field declares with this attribute. When a member has
 * none, it falls back to a default instance whose CanHaveFields is true.
 */
using System;
using System.Reflection;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class PageItemMetaInfoDetailsAttribute : Attribute
    {
        public PageItemMetaInfoDetailsAttribute()
        {
            this.CanHaveFields = true;
        }

        public bool CanHaveFields { get; set; }

        public string FormatStringFieldName { get; set; }

        public string InternalInformation { get; set; }

        public static PageItemMetaInfoDetailsAttribute Get(Enum value)
        {
            // The field is looked up by the value's name. A value that names no declared member,
            // such as a combined flags value or a cast number with no member, finds no field, and
            // the next line then fails on it.
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());

            PageItemMetaInfoDetailsAttribute[] pageItemMetaInfoAttributes = (PageItemMetaInfoDetailsAttribute[])fieldInfo.GetCustomAttributes(typeof(PageItemMetaInfoDetailsAttribute), false);
            if (pageItemMetaInfoAttributes.Length <= 0)
            {
                // A fresh default is built on each such call, so callers never share or alter one
                // common fallback object.
                return new PageItemMetaInfoDetailsAttribute();
            }

            return pageItemMetaInfoAttributes[0];
        }
    }

}
