/*
 * A plain list of RawFileAsset items with no added behavior.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	public class RawFileAssetCollection : List<RawFileAsset>
	{
		#region Constructors (1)

		public RawFileAssetCollection()
			: base()
		{ }

		#endregion Constructors
	}
}
