/*
 * Collects key-value pairs through chained Set calls and returns them as a non-generic
 * IDictionary.
 */
using System.Collections;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
    public class DictionaryBuilder
    {
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

        /// <summary>
        /// This is the builder's own dictionary, not a copy, so later Set calls also change what
        /// was returned.
        /// </summary>
        public IDictionary Get()
        {
            return _data;
        }

        /// <summary>
        /// An existing key is overwritten rather than rejected, and returning this allows the calls
        /// to be chained.
        /// </summary>
        public DictionaryBuilder Set(string key, object value)
        {
            _data[key] = value;
            return this;
        }
    }
}
