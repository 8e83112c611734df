/*
 * Holds an arbitrary Tag plus one fixed dictionary whose entries callers may add, change or
 * remove.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Code.Model.BatchProcessing {
	public class BatchProcessingContext {
		public object Tag { get; set; }

		public Dictionary<object, object> Data {
			get {
				return _data;
			}
		}

		private readonly Dictionary<object, object> _data = new Dictionary<object, object>();
	}
}
