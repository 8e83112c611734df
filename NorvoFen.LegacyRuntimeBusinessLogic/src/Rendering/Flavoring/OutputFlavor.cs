/*
 * Preview and output flags; AllFlavors is 0x02 + 0x04 = 0x06, so both bits are set.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;

[Flags]
public enum OutputFlavor
{
	NoneFlavor = 0x00,
	PreviewFlavor = 0x02,
	OutputFlavor = 0x04,
	AllFlavors = PreviewFlavor + OutputFlavor,
}
