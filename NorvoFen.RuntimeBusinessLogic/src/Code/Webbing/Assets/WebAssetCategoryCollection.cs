/*
 * Keeps WebAssetCategory objects in an ArrayList and gives typed access to them. The typed Add and
 * indexer hide the inherited object-based members, but callers can still reach those through an
 * ArrayList reference or through the ICollection constructor.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
	using System.Collections;
	using System.Runtime.InteropServices;

	/// <summary />
	[ComVisibleAttribute(true)]
	public class WebAssetCategoryCollection : ArrayList
	{
		/// <summary />
		public WebAssetCategoryCollection()
		{
		}


		/// <summary />
		public WebAssetCategoryCollection(ICollection collection)
			: base(collection)
		{
		}


		/// <summary />
		public WebAssetCategoryCollection(int capacity)
			: base(capacity)
		{
		}

		#region memebers

		/// <summary />
		public WebAssetCategory GetItem(int index)
		{
			return this[index];
		}


		/// <summary />
		public int Add(WebAssetCategory value)
		{
			return base.Add(value);
		}
		

		/// <summary />
		new public WebAssetCategory this[int index]
		{
			get
			{
				// The "as" cast turns an element of any other type into null instead of throwing.
				return base[index] as WebAssetCategory;
			}
			set
			{
				base[index] = value;
			}
		}


		#endregion

	}
}
