/*
 * Subset of image file versions, 0 to 2, without content copy.
 */
using System.Xml.Serialization;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

public enum ImageFileVersion1
{
	Foundation = 0,
	Original = 1,
	WorkingCopy = 2
}
