/*
 * Flags for where an attribute is hidden, with symbolic names; values combine, so Global plus Page
 * is 5.
 */
using System;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

[Flags]
public enum AttributeHiddenIn
{
	[SymbolicName("none")] None = 0,
	[SymbolicName("globalAttributes")] Global = 1,
	[SymbolicName("projectFolderAttributes")] ProjectFolder = 2,
	[SymbolicName("pageAttributes")] Page = 4
}
