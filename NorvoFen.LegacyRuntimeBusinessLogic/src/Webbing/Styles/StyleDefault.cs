/*
 * Holds a read-only style value with an optional title and derives a display name that prefers the
 * title, otherwise a shortened form of the value.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles
{
    public sealed class StyleDefault
    {
        #region instance fields

        private readonly string _title;
        private readonly string _value;

        #endregion

        #region constructor

        /// <summary>
        /// Leaves the title null, so Name falls back to the value.
        /// </summary>
        public StyleDefault(string value)
        {
            _value = value;
        }

        public StyleDefault(string title, string value)
        {
            _title = title;
            _value = value;
        }

        #endregion

        #region properties

        public string Name
        {
            get
            {
                if (String.IsNullOrEmpty(_title))
                {
                    if (String.IsNullOrEmpty(_value))
                        return String.Empty;

                    if (_value.Length <= 96)
                        return _value;

                    // A 150-character untitled value gives its first 96 characters plus "...", 99
                    // in all.
                    return _value.Substring(0, 96) + "...";
                }

                return _title;
            }
        }

        public string Value
        {
            get
            {
                // Unlike Name, this returns the value untruncated, including null.
                return _value;
            }
        }

        #endregion
    }
}
