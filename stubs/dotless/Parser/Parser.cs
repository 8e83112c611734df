// Stands in for the dotless LESS compiler (not served): reads LESS text into blocks, rules, declarations,
// variables, mixin calls and imports (the importer is asked for each @import while parsing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using dotless.Core.Importers;
using dotless.Core.Parser.Tree;

namespace dotless.Core.Parser
{
    public class Parser
    {
        private Importer _importer;
        private string _text;
        private int _pos;
        private string _fileName;

        public Parser()
        {
            Importer = new Importer();
        }

        /// <summary>Preview output; the stand-in writes the same CSS either way.</summary>
        public bool Debug { get; set; }

        public Importer Importer
        {
            get => _importer;
            set
            {
                _importer = value;
                if (value != null) value.Parser = () => new Parser(this);
            }
        }

        private Parser(Parser owner)
        {
            _importer = owner._importer;
            Debug = owner.Debug;
        }

        public Ruleset Parse(string input, string fileName)
        {
            if (_importer != null && _importer.RootFolder == null && !string.IsNullOrEmpty(fileName) && Path.IsPathRooted(fileName))
                _importer.RootFolder = Path.GetDirectoryName(fileName);

            _text = input ?? string.Empty;
            _pos = 0;
            _fileName = fileName;
            return parseBlock(false);
        }

        private Ruleset parseBlock(bool nested)
        {
            var nodes = new List<Node>();
            while (true)
            {
                skipSpaceAndComments();
                if (_pos >= _text.Length)
                {
                    if (nested) throw error("missing '}'");
                    break;
                }

                if (_text[_pos] == '}')
                {
                    if (!nested) throw error("unexpected '}'");
                    _pos++;
                    break;
                }

                if (_text[_pos] == ';')
                {
                    _pos++;
                    continue;
                }

                var statement = readStatement(out var terminator);
                if (terminator == '{')
                {
                    var body = parseBlock(true);
                    nodes.Add(makeBlockNode(statement, body));
                }
                else
                {
                    if (terminator == ';') _pos++;
                    addStatement(nodes, statement);
                }
            }

            return new Ruleset(nodes);
        }

        private Node makeBlockNode(string header, Ruleset body)
        {
            if (header.StartsWith("@")) return new AtBlock(header, body);

            // ".name(@a; @b: 1)" declares a parametric mixin.
            var open = header.IndexOf('(');
            if (open > 0 && header.EndsWith(")") && (header[0] == '.' || header[0] == '#'))
            {
                var inner = header.Substring(open + 1, header.Length - open - 2);
                return new Rule(header.Substring(0, open).Trim(), body, splitArguments(inner));
            }

            return new Rule(header, body, null);
        }

        private void addStatement(List<Node> nodes, string statement)
        {
            if (statement.Length == 0) return;

            if (statement.StartsWith("@import", StringComparison.OrdinalIgnoreCase))
            {
                addImport(nodes, statement);
                return;
            }

            if (statement[0] == '@')
            {
                var colon = indexOfTopLevel(statement, ':');
                if (colon > 0 && isName(statement.Substring(1, colon - 1).Trim()))
                {
                    nodes.Add(new Variable(statement.Substring(1, colon - 1).Trim(), statement.Substring(colon + 1).Trim()));
                    return;
                }

                nodes.Add(new Directive(statement + ";"));
                return;
            }

            if (statement[0] == '.' || statement[0] == '#')
            {
                var important = statement.EndsWith("!important");
                var call = important ? statement.Substring(0, statement.Length - "!important".Length).Trim() : statement;
                var open = call.IndexOf('(');
                var name = open < 0 ? call : call.Substring(0, open).Trim();
                var arguments = open < 0 ? new List<string>() : splitArguments(call.Substring(open + 1, call.LastIndexOf(')') - open - 1));
                nodes.Add(new MixinCall(name, arguments, important));
                return;
            }

            var separator = indexOfTopLevel(statement, ':');
            if (separator <= 0) throw error($"unrecognised input '{statement}'");
            nodes.Add(new Declaration(statement.Substring(0, separator).Trim(), statement.Substring(separator + 1).Trim()));
        }

        private void addImport(List<Node> nodes, string statement)
        {
            var target = statement.Substring("@import".Length).Trim();
            var path = target;
            if (path.StartsWith("url(", StringComparison.OrdinalIgnoreCase)) path = path.Substring(4).TrimEnd(')', ' ');
            path = path.Trim().Trim('"', '\'');

            var import = new Import(path);
            var action = _importer == null ? ImportAction.LeaveImport : _importer.Import(import);
            switch (action)
            {
                case ImportAction.ImportLess:
                    if (import.InnerRoot != null) nodes.AddRange(import.InnerRoot.Rules);
                    break;
                case ImportAction.ImportNothing:
                    break;
                default:
                    nodes.Add(new Directive(statement + ";"));
                    break;
            }
        }

        /// <summary>
        /// Reads up to the next ';', '{' or '}' outside strings, parentheses and "@{…}" interpolations.
        /// </summary>
        private string readStatement(out char terminator)
        {
            var sb = new StringBuilder();
            var depth = 0;
            while (_pos < _text.Length)
            {
                var c = _text[_pos];
                if (c == '"' || c == '\'')
                {
                    var end = skipString(_pos);
                    sb.Append(_text, _pos, end - _pos);
                    _pos = end;
                    continue;
                }

                if (c == '/' && _pos + 1 < _text.Length && _text[_pos + 1] == '*')
                {
                    skipBlockComment();
                    continue;
                }

                if (c == '/' && _pos + 1 < _text.Length && _text[_pos + 1] == '/' && depth == 0 && (_pos == 0 || char.IsWhiteSpace(_text[_pos - 1])))
                {
                    skipLineComment();
                    continue;
                }

                if (c == '@' && _pos + 1 < _text.Length && _text[_pos + 1] == '{')
                {
                    var close = _text.IndexOf('}', _pos);
                    if (close < 0) throw error("missing '}' of an interpolation");
                    sb.Append(_text, _pos, close - _pos + 1);
                    _pos = close + 1;
                    continue;
                }

                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (depth == 0 && (c == ';' || c == '{' || c == '}'))
                {
                    terminator = c;
                    if (c == '{') _pos++;
                    return sb.ToString().Trim();
                }

                sb.Append(c);
                _pos++;
            }

            terminator = '\0';
            return sb.ToString().Trim();
        }

        private void skipSpaceAndComments()
        {
            while (_pos < _text.Length)
            {
                if (char.IsWhiteSpace(_text[_pos])) _pos++;
                else if (_text[_pos] == '/' && _pos + 1 < _text.Length && _text[_pos + 1] == '*') skipBlockComment();
                else if (_text[_pos] == '/' && _pos + 1 < _text.Length && _text[_pos + 1] == '/') skipLineComment();
                else break;
            }
        }

        private void skipBlockComment()
        {
            var end = _text.IndexOf("*/", _pos + 2, StringComparison.Ordinal);
            _pos = end < 0 ? _text.Length : end + 2;
        }

        private void skipLineComment()
        {
            var end = _text.IndexOf('\n', _pos);
            _pos = end < 0 ? _text.Length : end + 1;
        }

        private int skipString(int start)
        {
            var quote = _text[start];
            var i = start + 1;
            while (i < _text.Length && _text[i] != quote)
            {
                if (_text[i] == '\\') i++;
                i++;
            }

            if (i >= _text.Length) throw error("unclosed string");
            return i + 1;
        }

        internal static int indexOfTopLevel(string text, char wanted)
        {
            var depth = 0;
            char quote = '\0';
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                    continue;
                }

                if (c == '"' || c == '\'') quote = c;
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == wanted && depth == 0) return i;
            }

            return -1;
        }

        /// <summary>Splits mixin parameters or arguments on ';', or on ',' where no ';' is used.</summary>
        internal static List<string> splitArguments(string text)
        {
            var result = new List<string>();
            if (string.IsNullOrWhiteSpace(text)) return result;
            var separator = indexOfTopLevel(text, ';') >= 0 ? ';' : ',';
            var depth = 0;
            char quote = '\0';
            var start = 0;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                    continue;
                }

                if (c == '"' || c == '\'') quote = c;
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == separator && depth == 0)
                {
                    result.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }

            result.Add(text.Substring(start).Trim());
            return result;
        }

        private static bool isName(string name)
        {
            if (name.Length == 0) return false;
            foreach (var c in name)
                if (!char.IsLetterOrDigit(c) && c != '-' && c != '_') return false;
            return true;
        }

        private Exception error(string message)
        {
            var line = 1;
            for (var i = 0; i < _pos && i < _text.Length; i++)
                if (_text[i] == '\n') line++;
            return new FormatException($"{_fileName}({line}): {message}");
        }
    }
}
