using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Code.Collections {

	/// <summary>
	/// Generic list of type <see cref="System.Int32"/> with null-tolerant helpers.
	/// </summary>
	public class IntCollection : List<int> {

		/// <summary>
		/// Returns true, if the given collection is null or empty</summary>
		/// <param name="collection">object of type <see cref="IntCollection"/></param>
		/// <returns>true, if object is null or collection is empty</returns>
		public static bool IsNullOrEmpty(IntCollection collection) {
			// Null-tolerant, so callers can test a collection that was never created without
			// checking for null first.
			return collection == null || collection.IsEmpty;
		}


		#region ctor

		/// <summary>
		/// ctor
		/// </summary>
		public IntCollection() : base() {
		}
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="capacity">additional items to reserve and allocate</param>
		public IntCollection(int capacity)
			: base(capacity) {
		}
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="collection">collection of id's to include</param>
		public IntCollection(IEnumerable<int> collection) {
			// A null source gives an empty collection instead of throwing, unlike the List<int>
			// constructor.
			if(collection != null) {
				AddRange(collection);
			}
		} 
		#endregion

		/// <summary>
		/// Adds a range of items
		/// </summary>
		/// <param name="collection"></param>
		public void AddRange(IEnumerable<int> collection) {
			// This hides List<int>.AddRange so that null is ignored; a call made through a
			// List<int> reference still reaches the base method, which throws on null.
			if(collection != null) {
				base.AddRange(collection);
			}
		}

		/// <summary>
		/// Property, which returns true when the collection is empty, otherwise false.
		/// </summary>
		public bool IsEmpty {
			get {
				return this.Count <= 0;
			}
		}
	}

}
