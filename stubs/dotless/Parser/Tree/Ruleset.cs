// Stands in for the dotless LESS compiler (not served): a parsed block of LESS (a file's root or a rule's body).
using System.Collections.Generic;

namespace dotless.Core.Parser.Tree
{
    public class Ruleset
    {
        internal Ruleset(List<Node> rules) => Rules = rules;

        internal List<Node> Rules { get; }
    }

    /// <summary>One statement of a block; the kinds below are the parts of LESS that the stand-in compiles.</summary>
    internal abstract class Node
    {
    }

    /// <summary>"name: value" inside a rule.</summary>
    internal sealed class Declaration : Node
    {
        public Declaration(string name, string value) { Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; }
    }

    /// <summary>"@name: value".</summary>
    internal sealed class Variable : Node
    {
        public Variable(string name, string value) { Name = name; Value = value; }
        public string Name { get; }
        public string Value { get; }
    }

    /// <summary>"selectors { … }"; with parameters ".name(@a; @b: 1) { … }" it is a mixin that is not written out.</summary>
    internal sealed class Rule : Node
    {
        public Rule(string selector, Ruleset body, List<string> parameters)
        {
            Selector = selector;
            Body = body;
            Parameters = parameters;
        }

        public string Selector { get; }
        public Ruleset Body { get; }
        public List<string> Parameters { get; }
    }

    /// <summary>".mixin;", ".mixin(arguments);" or "#namespace > .mixin();".</summary>
    internal sealed class MixinCall : Node
    {
        public MixinCall(string name, List<string> arguments, bool important)
        {
            Name = name;
            Arguments = arguments;
            Important = important;
        }

        public string Name { get; }
        public List<string> Arguments { get; }
        public bool Important { get; }
    }

    /// <summary>"@media …", "@font-face", "@keyframes …" and other at-rules with a block.</summary>
    internal sealed class AtBlock : Node
    {
        public AtBlock(string header, Ruleset body) { Header = header; Body = body; }
        public string Header { get; }
        public Ruleset Body { get; }
        public bool Bubbles => Header.StartsWith("@media") || Header.StartsWith("@supports");
    }

    /// <summary>A statement written out as it stands ("@charset …;", a CSS @import).</summary>
    internal sealed class Directive : Node
    {
        public Directive(string text) => Text = text;
        public string Text { get; }
    }
}
