/*
 * Subset of image file versions holding only the foundation, value 0.
 */
using System.Xml.Serialization;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

public enum ImageFileVersion4
{
	Foundation = 0
}
