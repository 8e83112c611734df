/*
 * Compares and orders positions of items on a page using three integer keys: paragraph first, then
 * column, then item position. The > and < operators compare those keys in that priority order, and
 * == and != compare all three keys, with two nulls counting as equal. CompareTo is built from ==
 * and >, so sorting follows the same order. Equals and GetHashCode use the same three keys, so
 * equal positions also hash alike.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common
{
    internal class PageItemPositionInfo
        : IComparable
        , IComparable<PageItemPositionInfo>
    {
        #region Operators

        /// <summary>
        /// Paragraph decides first, so (paragraph 2, column 0, item 9) is greater than (paragraph
        /// 1, column 5, item 0); only a tie falls through to column, then to item.
        /// </summary>
        public static bool operator >(PageItemPositionInfo a, PageItemPositionInfo b)
        {
            if (a.ItemParagraphPosition > b.ItemParagraphPosition)
            {
                return true;
            }
            if (a.ItemParagraphPosition < b.ItemParagraphPosition)
            {
                return false;
            }

            if (a.ItemColumnPosition > b.ItemColumnPosition)
            {
                return true;
            }
            if (a.ItemColumnPosition < b.ItemColumnPosition)
            {
                return false;
            }

            if(a.ItemPosition > b.ItemPosition)
            {
                return true;
            }

            if(a.ItemPosition < b.ItemPosition)
            {
                return false;
            }

            // All three keys are equal here, so strictly greater is false.
            return false;
        }

        /// <summary>
        /// Mirrors operator &gt; with the comparisons reversed; equal positions make both operators
        /// return false.
        /// </summary>
        public static bool operator <(PageItemPositionInfo a, PageItemPositionInfo b)
        {
            if(a.ItemParagraphPosition < b.ItemParagraphPosition)
            {
                return true;
            }
            if(a.ItemParagraphPosition > b.ItemParagraphPosition)
            {
                return false;
            }

            if(a.ItemColumnPosition < b.ItemColumnPosition)
            {
                return true;
            }
            if(a.ItemColumnPosition > b.ItemColumnPosition)
            {
                return false;
            }

            if(a.ItemPosition < b.ItemPosition)
            {
                return true;
            }

            if(a.ItemPosition > b.ItemPosition)
            {
                return false;
            }

            return false;
        }

        public static bool operator ==(PageItemPositionInfo a,
            PageItemPositionInfo b)
        {
            // Casting to object forces a reference comparison, so the null checks do not recurse
            // into this operator.
            if (((object)a == null) && ((object)b == null))
            {
                return true;
            }
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return (a.ItemParagraphPosition == b.ItemParagraphPosition)
                && (a.ItemColumnPosition == b.ItemColumnPosition)
                && (a.ItemPosition == b.ItemPosition);
        }

        public static bool operator !=(PageItemPositionInfo a,
            PageItemPositionInfo b)
        {
            // Null handling is the inverse of operator ==, so a != b always gives the opposite
            // result of a == b.
            if (((object)a == null) && ((object)b == null))
            {
                return false;
            }
            if (((object)a == null) || ((object)b == null))
            {
                return true;
            }

            return (a.ItemParagraphPosition != b.ItemParagraphPosition)
                || (a.ItemColumnPosition != b.ItemColumnPosition)
                || (a.ItemPosition != b.ItemPosition);
        }

        /// <summary>
        /// Does not check other for null; Equals(object) calls it only after ruling out null and a
        /// different runtime type.
        /// </summary>
        protected bool Equals(PageItemPositionInfo other)
        {
            return ItemPosition == other.ItemPosition
                   && ItemParagraphPosition == other.ItemParagraphPosition
                   && ItemColumnPosition == other.ItemColumnPosition;
        }

        #endregion


        // ---------------------------------------------------------------------


        #region IComparable<PageItemPositionInfo> Members

        public int CompareTo(PageItemPositionInfo other)
        {
            // Equal keys give 0, and otherwise operator > picks 1 or -1; for example (1,2,3)
            // compared with (1,2,4) yields -1.
            if (this == other)
            {
                return 0;
            }
            if (this > other)
            {
                return 1;
            }

            return -1;
        }

        #endregion


        // ---------------------------------------------------------------------


        #region Equality Members

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires an exact runtime type match, so an instance of a derived type never equals
            // a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((PageItemPositionInfo)obj);
        }

        public override int GetHashCode()
        {
            // Wrap-around in the multiplications is expected, and unchecked keeps it from throwing
            // in checked builds.
            unchecked
            {
                // For item 1, paragraph 0, column 0: result = 1, then 1*397 ^ 0 = 397, then
                // 397*397 ^ 0 = 157609.
                int result = ItemPosition;
                result = (result*397) ^ ItemParagraphPosition;
                result = (result*397) ^ ItemColumnPosition;
                return result;
            }
        }

        #endregion


        // ---------------------------------------------------------------------


        #region IComparable Members

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not a PageItemPositionInfo.
            return CompareTo((PageItemPositionInfo)obj);
        }

        #endregion


        // ---------------------------------------------------------------------


        #region Public Properties

        public int ItemPosition { get; set; }

        /// <summary>
        /// Has the highest priority in ordering, ahead of column and item position.
        /// </summary>
        public int ItemParagraphPosition { get; set; }

        /// <summary>
        /// Only decides the order when the paragraph positions are equal.
        /// </summary>
        public int ItemColumnPosition { get; set; }

        #endregion


        // ---------------------------------------------------------------------


        #region Construction and Disposal

        public PageItemPositionInfo()
        {
            // Alloc invalid position.
            ItemPosition = -1;
            // Because -1 is below any non-negative position, unset positions sort before set ones.
            ItemParagraphPosition = -1;
            ItemColumnPosition = -1;
        }

        #endregion
    }
}
