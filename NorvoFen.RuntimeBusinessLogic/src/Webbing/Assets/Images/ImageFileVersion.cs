/*
 * Image file versions numbered 0 to 3, from foundation to content copy.
 */
using System.Xml.Serialization;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

public enum ImageFileVersion
{
	Foundation = 0,
	Original = 1,
	WorkingCopy = 2,
	ContentCopy = 3
}
