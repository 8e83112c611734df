// Missing class of this part, written from its caller: WebImageAsset.Delete throws it for a protected (not deletable) image.
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;

public class CannotDeleteProtectedImageException : Exception
{
	public CannotDeleteProtectedImageException(string message)
		: base(message)
	{
	}
}
