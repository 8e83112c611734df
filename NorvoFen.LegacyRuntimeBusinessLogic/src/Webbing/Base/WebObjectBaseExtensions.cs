/*
 * Shorthand overloads that store, delete or copy a web object across all stores by passing
 * StoreInformation.All; only Delete skips a null object.
 */
using System.Data.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base
{
	public static class WebObjectBaseExtensions
	{
		public static void Store(this WebObjectBase objectBase)
		{
			objectBase.Store(StoreInformation.All);
		}

		public static void Delete(this WebObjectBase objectBase)
		{
			if (objectBase != null)
			{
				objectBase.Delete(StoreInformation.All);
			}
		}

		public static void CopyFrom(this WebObjectBase objectBase,  WebObjectBase source)
		{
			objectBase.CopyFrom(source, StoreInformation.All);
		}
	}
}
