using NorvoFen.RuntimeBase;
using NorvoFen.RuntimeBusinessLogic.Webbing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.AccessControl
{
	/// <summary>
	/// Access operation for assets; the private constructor means only this class can create
	/// instances.
	/// </summary>
	public class AssetAccessOperation : AccessOperation
	{


			private AssetAccessOperation(string type)
				: base()
			{

			}








	} // End of the class


} // End of the namespace
