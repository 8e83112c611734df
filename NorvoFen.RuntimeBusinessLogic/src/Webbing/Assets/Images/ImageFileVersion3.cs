/*
 * Subset of image file versions holding working copy and content copy.
 */
using System.Xml.Serialization;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

public enum ImageFileVersion3
{
	WorkingCopy = 2,
	ContentCopy = 3
}
