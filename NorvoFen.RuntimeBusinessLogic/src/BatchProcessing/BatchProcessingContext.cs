using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.BatchProcessing
{
    /// <summary>
    /// Batch processing context.
    /// </summary>
    public class BatchProcessingContext
    {
        #region Public properties

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public object Tag { get; set; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public Dictionary<object, object> Data
        {
            get { return _data; }
        }

        #endregion Public properties

        #region Fields

        /// <summary>
        /// Created once and never replaced, so callers may keep the reference. Keys use the default
        /// equality of object.
        /// </summary>
        private readonly Dictionary<object, object> _data = new Dictionary<object, object>();

        #endregion Fields
    }
}
