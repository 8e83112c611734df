/*
 * A list of WebVersionInformation with the usual List constructors; GetItem returns the element at
 * the given index, and List throws ArgumentOutOfRangeException when that index is out of range.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning {

public class WebVersionInformationCollection : List<WebVersionInformation> {


	public WebVersionInformationCollection() {
		// Nothing
	}


	public WebVersionInformationCollection(IEnumerable<WebVersionInformation> collection)
		: base(collection) {
	}


	public WebVersionInformationCollection(int capacity)
		: base(capacity) {
	}


	public WebVersionInformation GetItem(int index) {
		return this[index];
	}
}
}
