// Stands in for the dotless LESS compiler (not served): evaluates the parsed blocks into CSS rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using dotless.Core.Parser.Tree;

namespace dotless.Core
{
    internal sealed class Evaluator
    {
        private readonly List<string> _head = new List<string>();
        private int _depth;

        public string Run(Ruleset root)
        {
            var items = new List<object>();
            evalBlock(root, null, new Frame(null), items, null, false);
            var sb = new StringBuilder();
            foreach (var line in _head) sb.Append(line).Append('\n');
            write(sb, items, string.Empty);
            return sb.ToString();
        }

        #region Blocks

        private sealed class OutRule
        {
            public OutRule(string selector) => Selector = selector;
            public string Selector { get; }
            public List<string> Declarations { get; } = new List<string>();
        }

        private sealed class OutBlock
        {
            public OutBlock(string header) => Header = header;
            public string Header { get; }
            public List<object> Items { get; } = new List<object>();
        }

        private void evalBlock(Ruleset body, List<string> selectors, Frame frame, List<object> sink, OutRule current, bool important)
        {
            if (++_depth > 64) throw new InvalidOperationException("mixins call each other without end");
            try
            {
                foreach (var node in body.Rules)
                {
                    if (node is Variable v) frame.Variables[v.Name] = new Frame.Entry(v.Value, frame);
                    else if (node is Rule r) frame.Rules.Add(r);
                }

                var target = current;
                if (target == null)
                {
                    target = new OutRule(selectors == null ? null : string.Join(",\n", selectors));
                    sink.Add(target);
                }

                foreach (var node in body.Rules)
                {
                    switch (node)
                    {
                        case Declaration d:
                            target.Declarations.Add($"{interpolate(d.Name, frame)}: {evalValue(d.Value, frame)}{(important && !d.Value.EndsWith("!important") ? " !important" : string.Empty)}");
                            break;
                        case Rule r when r.Parameters == null:
                            evalBlock(r.Body, combine(selectors, interpolate(r.Selector, frame)), new Frame(frame), sink, null, important);
                            break;
                        case MixinCall m:
                            expandMixin(m, frame, selectors, sink, target, important || m.Important);
                            break;
                        case AtBlock a:
                            var block = new OutBlock(evalHeader(a.Header, frame));
                            sink.Add(block);
                            evalBlock(a.Body, a.Bubbles ? selectors : null, new Frame(frame), block.Items, null, important);
                            break;
                        case Directive x:
                            _head.Add(interpolate(x.Text, frame));
                            break;
                    }
                }
            }
            finally
            {
                _depth--;
            }
        }

        private void expandMixin(MixinCall call, Frame frame, List<string> selectors, List<object> sink, OutRule target, bool important)
        {
            var path = Regex.Split(call.Name.Trim(), @"\s*>\s*|\s+").Where(p => p.Length > 0).ToArray();
            var arguments = call.Arguments.Where(a => a.Length > 0).Select(a => evalValue(a, frame)).ToList();
            var found = false;
            for (var scope = frame; scope != null && !found; scope = scope.Parent)
            {
                foreach (var rule in findRules(scope.Rules, path, 0))
                {
                    var parameters = rule.Parameters ?? new List<string>();
                    var required = parameters.Count(p => p.StartsWith("@") && p.IndexOf(':') < 0 && !p.EndsWith("..."));
                    if (arguments.Count < required || (arguments.Count > parameters.Count && !parameters.Any(p => p.EndsWith("...")))) continue;

                    found = true;
                    var mixinFrame = new Frame(frame);
                    for (var i = 0; i < parameters.Count; i++)
                    {
                        var parameter = parameters[i];
                        if (!parameter.StartsWith("@")) continue;
                        var colon = parameter.IndexOf(':');
                        var name = (colon < 0 ? parameter : parameter.Substring(0, colon)).Substring(1).Trim().TrimEnd('.');
                        var value = i < arguments.Count ? arguments[i] : colon < 0 ? string.Empty : evalValue(parameter.Substring(colon + 1).Trim(), frame);
                        mixinFrame.Variables[name] = new Frame.Entry(value, null);
                    }

                    mixinFrame.Variables["arguments"] = new Frame.Entry(string.Join(" ", arguments), null);
                    evalBlock(rule.Body, selectors, mixinFrame, sink, target, important);
                }
            }

            if (!found) throw new InvalidOperationException($"{call.Name} is undefined");
        }

        private static IEnumerable<Rule> findRules(IEnumerable<Rule> rules, string[] path, int index)
        {
            foreach (var rule in rules)
            {
                if (!rule.Selector.Split(',').Any(s => s.Trim() == path[index])) continue;
                if (index == path.Length - 1) yield return rule;
                else
                    foreach (var inner in findRules(rule.Body.Rules.OfType<Rule>(), path, index + 1))
                        yield return inner;
            }
        }

        private static List<string> combine(List<string> parents, string selector)
        {
            var own = Regex.Split(selector, @"\s*,\s*").Select(s => Regex.Replace(s.Trim(), @"\s+", " ")).Where(s => s.Length > 0).ToList();
            if (parents == null) return own.Select(s => s.Replace("&", string.Empty).Trim()).ToList();
            var result = new List<string>();
            foreach (var p in parents)
                foreach (var o in own)
                    result.Add(o.Contains("&") ? o.Replace("&", p) : p + " " + o);
            return result;
        }

        private string evalHeader(string header, Frame frame)
        {
            header = interpolate(header, frame);
            return Regex.Replace(header, @"@([\w-]+)", m => header.StartsWith(m.Value) ? m.Value : evalValue(m.Value, frame));
        }

        private static void write(StringBuilder sb, List<object> items, string indent)
        {
            foreach (var item in items)
            {
                if (item is OutRule rule && rule.Declarations.Count > 0)
                {
                    if (rule.Selector == null)
                    {
                        foreach (var d in rule.Declarations) sb.Append(indent).Append(d).Append(";\n");
                        continue;
                    }

                    sb.Append(indent).Append(rule.Selector.Replace("\n", "\n" + indent)).Append(" {\n");
                    foreach (var d in rule.Declarations) sb.Append(indent).Append("  ").Append(d).Append(";\n");
                    sb.Append(indent).Append("}\n");
                }
                else if (item is OutBlock block && hasOutput(block.Items))
                {
                    sb.Append(indent).Append(block.Header).Append(" {\n");
                    write(sb, block.Items, indent + "  ");
                    sb.Append(indent).Append("}\n");
                }
            }
        }

        private static bool hasOutput(List<object> items) =>
            items.Any(i => i is OutRule r ? r.Declarations.Count > 0 : hasOutput(((OutBlock)i).Items));

        #endregion

        #region Values

        private string interpolate(string text, Frame frame) =>
            Regex.Replace(text, @"@\{([\w-]+)\}", m => unquote(variable(m.Groups[1].Value, frame)));

        private string variable(string name, Frame frame)
        {
            var entry = frame.Find(name) ?? throw new InvalidOperationException($"variable @{name} is undefined");
            return entry.Scope == null ? entry.Value : evalValue(entry.Value, entry.Scope);
        }

        private static string unquote(string s) =>
            s.Length >= 2 && (s[0] == '"' || s[0] == '\'') && s[s.Length - 1] == s[0] ? s.Substring(1, s.Length - 2) : s;

        internal string evalValue(string text, Frame frame)
        {
            if (++_depth > 64) throw new InvalidOperationException($"variable refers to itself: {text}");
            try
            {
                return new ValueReader(this, frame, interpolateStrings(text, frame)).ReadList();
            }
            finally
            {
                _depth--;
            }
        }

        private string interpolateStrings(string text, Frame frame) =>
            Regex.Replace(text, "\"[^\"]*\"|'[^']*'", m => interpolate(m.Value, frame));

        internal Value valueOfVariable(string name, Frame frame)
        {
            var text = variable(name, frame);
            var reader = new ValueReader(this, frame, text);
            var single = reader.TryReadSingle();
            return single ?? Value.Text(text);
        }

        #endregion
    }

    internal sealed class Frame
    {
        public Frame(Frame parent) => Parent = parent;

        public Frame Parent { get; }

        public Dictionary<string, Entry> Variables { get; } = new Dictionary<string, Entry>();

        public List<Rule> Rules { get; } = new List<Rule>();

        public Entry Find(string name)
        {
            for (var f = this; f != null; f = f.Parent)
                if (f.Variables.TryGetValue(name, out var e)) return e;
            return null;
        }

        /// <summary>A variable's text and the frame to evaluate it in (null: already evaluated).</summary>
        public sealed class Entry
        {
            public Entry(string value, Frame scope)
            {
                Value = value;
                Scope = scope;
            }

            public string Value { get; }
            public Frame Scope { get; }
        }
    }
}
