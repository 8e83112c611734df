/*
 * Key-value store of arbitrary objects by string key, used during dependency checks.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies
{
    public class DependencyCheckData
    {
        private Dictionary<string, object> _dic;
        /// <summary>
        /// The dictionary is created on first access, so an instance that is never used allocates
        /// none.
        /// </summary>
        private Dictionary<string, object> dic => _dic ?? (_dic = new Dictionary<string, object>());

        public object GetValue(string key)
        {
            object result;
            // A missing key yields null, the same as a stored null. A null key makes Dictionary
            // throw ArgumentNullException.
            if (dic.TryGetValue(key, out result))
            {
                return result;
            }
            return null;
        }

        public void SetValue(string key, object value)
        {
            dic[key] = value;
        }
    }
}
