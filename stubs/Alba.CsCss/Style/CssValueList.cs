// Stand-in for Alba.CsCss (CSS parser, not served): replaces its Style.CssValueList, the comma-separated layers of a value.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Css.Dom;

namespace Alba.CsCss.Style
{
    public class CssValueList
    {
        private readonly ICssValue _value;

        internal CssValueList(ICssValue value)
        {
            _value = value;
        }

        public IEnumerable<CssValue> List
        {
            get
            {
                if (_value == null)
                {
                    return Enumerable.Empty<CssValue>();
                }

                // Several layers come as a list value; one layer is the value itself.
                var items = _value is IEnumerable list ? list.OfType<ICssValue>() : new[] { _value };
                return items.Select(item => new CssValue(item));
            }
        }
    }
}
