/*
 * Creates an image file from a URL with width, height and a sleepSeconds value.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;

public interface IImageGenerationImplementation
{
	void GenerateImage(string url,
		string destinationFilePath, int width, int height,
		int sleepSeconds);
}
