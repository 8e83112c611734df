/*
 * Subset of image file versions holding only original and working copy.
 */
using System.Xml.Serialization;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

public enum ImageFileVersion2
{
	Original = 1,
	WorkingCopy = 2
}
