using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Data.Core;

namespace Ralvenor.VoyagerLibrary.Data.Base
{
    /// <summary>
    /// This class provides a base implementation of the IAdoNetParameterCollection interface.
    /// </summary>
    /// <typeparam name="TP">The type of the parameter class.</typeparam>
    public class AdoNetBaseParameterCollection<TP>
        : IAdoNetParameterCollection, IList, IList<TP>
        where TP : DbParameter, new()
    {
        /// <summary>
        /// Single backing store. Every member of both the IList and IList&lt;TP&gt; views reads and
        /// writes this list, so both views always see the same parameters in the same order.
        /// </summary>
        private readonly List<TP> _parameterList = new List<TP>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetBaseParameterCollection&lt;TP&gt;"/> class.
        /// </summary>
        public AdoNetBaseParameterCollection()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdoNetBaseParameterCollection&lt;TP&gt;"/> class.
        /// </summary>
        /// <param name="parameters">The param array of parameters.</param>
        public AdoNetBaseParameterCollection(params DbParameter[] parameters)
        {
            // A null params array gives an empty collection rather than an exception.
            if(parameters != null)
            {
                foreach(DbParameter dataParameter in parameters)
                {
                    // The cast throws InvalidCastException for a parameter of another provider
                    // type. A null entry passes the cast but reaches Add(TP), which throws
                    // ArgumentNullException.
                    TP parameter = (TP)dataParameter;
                    this.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the parameter collection is synchronized (thread safe).
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is synchronized; otherwise, <c>false</c>.
        /// </value>
        public bool IsSynchronized
        {
            // List<T> reports false here, so callers that share the collection across threads must
            // lock on SyncRoot themselves.
            get { return (_parameterList as ICollection).IsSynchronized; }
        }

        /// <summary>
        /// Gets the number of parameters in the collection.
        /// </summary>
        public int Count
        {
            get { return _parameterList.Count; }
        }

        /// <summary>
        /// Copies an array to a specified index in an array.
        /// </summary>
        /// <param name="array">The array with elements to copy.</param>
        /// <param name="index">The location where the array should be copied.</param>
        public void CopyTo(Array array, int index)
        {
            (_parameterList as ICollection).CopyTo(array, index);
        }

        /// <summary>
        /// Represents an object that can be used to synchronize the access to the parameter collection.
        /// </summary>
        public object SyncRoot
        {
            get { return (_parameterList as ICollection).SyncRoot; }
        }

        /// <summary>
        /// Returns an enumerator of the collection. This is used for looping through the elements of the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The non-generic enumerator is the public one; the typed enumerator is reachable only
            // through IEnumerable<TP>.
            return _parameterList.GetEnumerator();
        }

        #region IList Members
        /// <summary>
        /// Gets a value indicating whether the parameter list is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (_parameterList as IList).IsReadOnly; }
        }

        /// <summary>
        /// Gets or sets the object at the specified index.
        /// </summary>
        public object this[int index]
        {
            get
            {
                return _parameterList[index];
            }
            set
            {
                TP parameter = value as TP;
                _parameterList[index] = parameter;
            }
        }

        /// <summary>
        /// Removes the object at the specified index.
        /// </summary>
        /// <param name="index">The location to remove the parameter.</param>
        public void RemoveAt(int index)
        {
            _parameterList.RemoveAt(index);
        }

        /// <summary>
        /// Inserts an object at the specified index.
        /// </summary>
        /// <param name="index">The index to insert the parameter.</param>
        /// <param name="value">The parameter to insert.</param>
        public void Insert(int index, object value)
        {
            ((IList)_parameterList).Insert(index, value);
        }

        /// <summary>
        /// Removes the specified object.
        /// </summary>
        /// <param name="value">The parameter to remove.</param>
        public void Remove(object value)
        {
            ((IList)_parameterList).Remove(value);
        }

        /// <summary>
        /// Determines whether the specified parameter is in the parameter list.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// <c>true</c> if the collection contains the element; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(object value)
        {
            return ((IList)_parameterList).Contains(value);
        }

        /// <summary>
        /// Removes all the parameters from the parameter list.
        /// </summary>
        public void Clear()
        {
            _parameterList.Clear();
        }

        /// <summary>
        /// Determines the index of a specified object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The index of the parameter inside the list.</returns>
        public int IndexOf(object value)
        {
            return ((IList)_parameterList).IndexOf(value);
        }

        /// <summary>
        /// Adds an object to the end of the <see cref="T:System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The value to add.</param>
        /// <returns>
        /// The <see cref="T:System.Collections.IList"></see> index at which the value has been added.
        /// </returns>
        public int Add(object value)
        {
            // Rejects null and then objects of any other type, so every item added through this
            // overload is a non-null TP instance.
            if(value == null)
            {
                throw new ArgumentNullException("value");
            }

            if(!(value is TP))
            {
                throw new ArgumentException(Properties.Resources.Str_SelbeRio_Core_Data_AdoNetBaseHelper_01, "value");
            }

            // Returns the zero-based position of the new item, e.g. 2 when two parameters are
            // already present.
            return ((IList)_parameterList).Add(value);
        }

        /// <summary>
        /// Gets a value indicating whether the parameter collection has a fixed size.
        /// </summary>
        public bool IsFixedSize
        {
            get { return (_parameterList as IList).IsFixedSize; }
        }
        #endregion

        #region IList<TP> Members
        void ICollection<TP>.Add(TP item)
        {
            _parameterList.Add(item);
        }

        /// <summary>
        /// Determines whether the specified parameter is in the parameter list.
        /// </summary>
        /// <param name="item">The object to locate in the collection.</param>
        /// <returns>
        /// <c>true</c> if the collection contains the element; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(TP item)
        {
            return _parameterList.Contains(item);
        }

        /// <summary>
        /// Copies an array to a specified index in an array.
        /// </summary>
        /// <param name="array">The array with elements to copy.</param>
        /// <param name="arrayIndex">The location where the array should be copied.</param>
        public void CopyTo(TP[] array, int arrayIndex)
        {
            _parameterList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the specified object.
        /// </summary>
        /// <param name="item">The parameter to remove.</param>
        /// <returns>
        /// <c>true</c> if the value is successfully removed; otherwise, <c>false</c>.
        /// </returns>
        public bool Remove(TP item)
        {
            return _parameterList.Remove(item);
        }

        IEnumerator<TP> IEnumerable<TP>.GetEnumerator()
        {
            return _parameterList.GetEnumerator();
        }

        /// <summary>
        /// Determines the index of a specified object.
        /// </summary>
        /// <returns>The index of the parameter inside the list.</returns>
        public int IndexOf(TP item)
        {
            return _parameterList.IndexOf(item);
        }

        /// <summary>
        /// Inserts an object at the specified index.
        /// </summary>
        /// <param name="index">The index to insert the parameter.</param>
        /// <param name="item">The parameter to insert.</param>
        public void Insert(int index, TP item)
        {
            _parameterList.Insert(index, item);
        }

        TP IList<TP>.this[int index]
        {
            get
            {
                return _parameterList[index];
            }
            set
            {
                _parameterList[index] = value;
            }
        }
        #endregion

        /// <summary>
        /// Adds an object to the end of the <see cref="T:System.Collections.IList"></see>.
        /// </summary>
        /// <param name="value">The value to add.</param>
        /// <returns>
        /// The <see cref="T:System.Collections.IList"></see> index at which the value has been added.
        /// </returns>
        public int Add(TP value)
        {
            // Same null check as Add(object); the signature already guarantees the type.
            if(value == null)
            {
                throw new ArgumentNullException("value");
            }
            return ((IList)_parameterList).Add(value);
        }

        /// <summary>
        /// Maps a value to the form sent to the database under the chosen setting. Each setting
        /// affects only its own kind of value; every other value, including non-empty strings, is
        /// returned unchanged.
        /// </summary>
        public static object ApplyNullBehaviourToValue(object value, NullBehaviour nullBehaviour)
        {
            // Checked first, so NoConversion passes even null through untouched.
            if(nullBehaviour == NullBehaviour.NoConversion)
            {
                return value;
            }

            if(value == null)
            {
                // ConvertEmptyStringToDBNull treats null like an empty string, so both become
                // DBNull.
                if(nullBehaviour == NullBehaviour.ConvertNullToDBNull || nullBehaviour == NullBehaviour.ConvertEmptyStringToDBNull)
                {
                    return System.DBNull.Value;
                }

                if(nullBehaviour == NullBehaviour.ConvertNullToEmptyString)
                {
                    return String.Empty;
                }

                // Under the Guid and zero-integer settings a null stays null rather than becoming
                // DBNull.
                return null;
            }

            if(value is string)
            {
                // Only a zero-length string counts as empty; whitespace such as " " is returned
                // unchanged. Under ConvertNullToEmptyString an empty string also stays as it is.
                if(value.ToString().Length <= 0)
                {
                    if(nullBehaviour == NullBehaviour.ConvertEmptyStringToDBNull)
                    {
                        return System.DBNull.Value;
                    }
                    return value;
                }
            }

            if(value is Guid)
            {
                // An empty Guid becomes DBNull only under ConvertEmptyGuidToDBNull; any other Guid
                // falls through and is returned as given.
                if((Guid)value == Guid.Empty)
                {
                    if(nullBehaviour == NullBehaviour.ConvertEmptyGuidToDBNull)
                    {
                        return System.DBNull.Value;
                    }

                    return value;
                }
            }

            // Only short, int and long are tested; byte, decimal, double and other numeric types
            // pass through even when zero. Convert.ToInt64 widens each to one type so a single
            // comparison works, e.g. (short)0 becomes 0L and maps to DBNull under
            // ConvertZeroIntToDBNull.
            if((value is short) || (value is Int32) || (value is Int64))
            {
                if(Convert.ToInt64(value) == 0)
                {
                    if(nullBehaviour == NullBehaviour.ConvertZeroIntToDBNull)
                    {
                        return System.DBNull.Value;
                    }
                    // Under any other setting a zero keeps its original boxed type.
                    return value;
                }
            }

            return value;
        }
    }
}
