// Stand-in for dotless' parsed style sheet: the text of a sheet with its imported sheets in place.
using System.Collections.Generic;
using System.Text;

namespace dotless.Core.Parser.Tree
{
    public class Ruleset
    {
        /// <summary>Strings and imported Rulesets, in the order of the source.</summary>
        public List<object> Parts { get; } = new List<object>();

        public string ToCss()
        {
            var sb = new StringBuilder();
            foreach (var part in Parts)
            {
                sb.Append(part is Ruleset inner ? inner.ToCss() : (string)part);
            }
            return sb.ToString();
        }
    }
}
