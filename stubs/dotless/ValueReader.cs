// Stands in for the dotless LESS compiler (not served): reads a LESS value (a declaration's or a variable's
// right side), evaluating variables, operations and functions, and writes it as CSS.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace dotless.Core
{
    internal sealed class ValueReader
    {
        private static readonly Regex numberRegex = new Regex(@"\G[+-]?(\d*\.\d+|\d+)(%|[a-zA-Z]+)?");
        private static readonly Regex hexRegex = new Regex(@"\G#([0-9a-fA-F]{8}|[0-9a-fA-F]{6}|[0-9a-fA-F]{3})(?![\w-])");
        private static readonly Regex nameRegex = new Regex(@"\G[\w-]+");

        private readonly Evaluator _evaluator;
        private readonly Frame _frame;
        private readonly string _text;
        private int _p;

        public ValueReader(Evaluator evaluator, Frame frame, string text)
        {
            _evaluator = evaluator;
            _frame = frame;
            _text = text.Trim();
        }

        private bool end => _p >= _text.Length;

        public string ReadList()
        {
            var sb = new StringBuilder();
            skipSpace();
            while (!end)
            {
                var c = _text[_p];
                if (c == ',')
                {
                    trimEnd(sb);
                    sb.Append(", ");
                    _p++;
                    skipSpace();
                    continue;
                }

                if (c == '!')
                {
                    trimEnd(sb);
                    sb.Append(' ').Append(_text.Substring(_p).Trim());
                    break;
                }

                sb.Append(readExpression(false).ToCss());
                if (skipSpace() && !end && _text[_p] != ',') sb.Append(' ');
            }

            return sb.ToString().Trim();
        }

        /// <summary>The value when the whole text is one expression, else null.</summary>
        public Value TryReadSingle()
        {
            skipSpace();
            if (end) return null;
            var value = readExpression(false);
            skipSpace();
            return end ? value : null;
        }

        private Value readExpression(bool inParens)
        {
            var left = readTerm(inParens);
            while (true)
            {
                var save = _p;
                var spaceBefore = skipSpace();
                if (end) { _p = save; break; }
                var c = _text[_p];
                var spaceAfter = _p + 1 < _text.Length && char.IsWhiteSpace(_text[_p + 1]);
                if ((c == '+' || c == '-') && (inParens || (spaceBefore && spaceAfter)))
                {
                    _p++;
                    skipSpace();
                    left = Value.Operate(left, c, readTerm(inParens));
                    continue;
                }

                _p = save;
                break;
            }

            return left;
        }

        private Value readTerm(bool inParens)
        {
            var left = readFactor(inParens);
            while (true)
            {
                var save = _p;
                skipSpace();
                if (end) { _p = save; break; }
                var c = _text[_p];
                if (c == '*' || (c == '/' && (inParens || left.FromVariable)))
                {
                    _p++;
                    skipSpace();
                    left = Value.Operate(left, c, readFactor(inParens));
                    continue;
                }

                _p = save;
                break;
            }

            return left;
        }

        private Value readFactor(bool inParens)
        {
            var c = _text[_p];
            if (c == '(')
            {
                _p++;
                skipSpace();
                var inner = readExpression(true);
                skipSpace();
                if (end || _text[_p] != ')') throw new FormatException($"missing ')' in '{_text}'");
                _p++;
                return inner;
            }

            if (c == '"' || c == '\'') return Value.Text(readString());

            if (c == '~' && _p + 1 < _text.Length && (_text[_p + 1] == '"' || _text[_p + 1] == '\''))
            {
                _p++;
                var s = readString();
                return Value.Text(s.Substring(1, s.Length - 2));
            }

            var hex = hexRegex.Match(_text, _p);
            if (hex.Success)
            {
                _p += hex.Length;
                return Value.FromHex(hex.Value);
            }

            if (c == '@')
            {
                var name = nameRegex.Match(_text, _p + 1);
                if (!name.Success) throw new FormatException($"bad variable in '{_text}'");
                _p += 1 + name.Length;
                var value = _evaluator.valueOfVariable(name.Value, _frame);
                value.FromVariable = true;
                return value;
            }

            if (c == '-' && _p + 1 < _text.Length && (_text[_p + 1] == '@' || _text[_p + 1] == '('))
            {
                _p++;
                return Value.Operate(Value.Num(0, null), '-', readFactor(inParens));
            }

            var number = numberRegex.Match(_text, _p);
            if (number.Success && (char.IsDigit(c) || c == '.' || ((c == '-' || c == '+') && (_p == 0 || !char.IsLetterOrDigit(_text[_p - 1])))))
            {
                _p += number.Length;
                return Value.Num(double.Parse(number.Groups[1].Value, CultureInfo.InvariantCulture) * (c == '-' ? -1 : 1), number.Groups[2].Value);
            }

            var word = nameRegex.Match(_text, _p);
            if (word.Success && _p + word.Length < _text.Length && _text[_p + word.Length] == '(')
            {
                _p += word.Length + 1;
                return readFunction(word.Value);
            }

            // Anything else (keywords, "/", "progid:…") is written as it stands up to the next separator.
            var start = _p;
            while (!end && !char.IsWhiteSpace(_text[_p]) && _text[_p] != ',' && _text[_p] != ')' && _text[_p] != '(' && (_p == start || (_text[_p] != '+' && _text[_p] != '*')))
                _p++;
            if (_p == start) _p++;
            var raw = _text.Substring(start, _p - start);
            if (!end && _text[_p] == '(')
            {
                _p++;
                return readFunction(raw);
            }

            return Value.Text(raw);
        }

        private Value readFunction(string name)
        {
            var start = _p;
            var depth = 1;
            char quote = '\0';
            while (!end)
            {
                var ch = _text[_p];
                if (quote != '\0') { if (ch == quote) quote = '\0'; }
                else if (ch == '"' || ch == '\'') quote = ch;
                else if (ch == '(') depth++;
                else if (ch == ')' && --depth == 0) break;
                _p++;
            }

            if (end) throw new FormatException($"missing ')' after {name}( in '{_text}'");
            var inner = _text.Substring(start, _p - start);
            _p++;

            if (name.Equals("url", StringComparison.OrdinalIgnoreCase))
            {
                var trimmed = inner.Trim();
                if (Regex.IsMatch(trimmed, @"^@[\w-]+$")) trimmed = _evaluator.evalValue(trimmed, _frame);
                return Value.Text($"url({trimmed})");
            }

            var arguments = dotless.Core.Parser.Parser.splitArguments(inner);
            var known = Functions.Call(name.ToLowerInvariant(), arguments.Select(a => new ValueReader(_evaluator, _frame, a).TryReadSingle()).ToList());
            if (known != null) return known;
            return Value.Text($"{name}({string.Join(", ", arguments.Select(a => _evaluator.evalValue(a, _frame)))})");
        }

        private string readString()
        {
            var quote = _text[_p];
            var start = _p++;
            while (!end && _text[_p] != quote)
            {
                if (_text[_p] == '\\') _p++;
                _p++;
            }

            _p++;
            return _text.Substring(start, Math.Min(_p, _text.Length) - start);
        }

        private bool skipSpace()
        {
            var start = _p;
            while (!end && char.IsWhiteSpace(_text[_p])) _p++;
            return _p > start;
        }

        private static void trimEnd(StringBuilder sb)
        {
            while (sb.Length > 0 && sb[sb.Length - 1] == ' ') sb.Length--;
        }
    }
}
