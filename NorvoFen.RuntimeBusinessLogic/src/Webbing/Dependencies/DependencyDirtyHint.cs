/*
 * Flags forcing a page's references, navigation or itself dirty; combinable.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
	[Flags]
	public enum DependencyDirtyHint
	{
		ForcePageRefDirty = 0x01,
		ForcePageNavDirty = 0x02,
		ForcePageSelfDirty = 0x04
	}
}
