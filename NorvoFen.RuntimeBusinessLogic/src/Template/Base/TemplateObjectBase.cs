using System;
using System.Xml;
using NorvoFen.RuntimeBase.Model;

namespace NorvoFen.RuntimeBusinessLogic.Template.Base
{
    /// <summary>
    /// Template object base.
    /// </summary>
    public class TemplateObjectBase : IEmpty
    {
        #region Private fields

        /// <summary>
        /// The unique counter.
        /// </summary>
        private int _unique;

        /// <summary>
        /// The associated tag object.
        /// </summary>
        private object _tag;

        /// <summary>
        /// The commit state.
        /// </summary>
        private CommitState _commitState;

        #endregion Private fields

        #region Protected statics methods

        /// <summary>
        /// Compares the two values if "a" is still zero and stores the result in "a".
        /// A null value sorts before a non-null value.
        /// </summary>
        protected static void CheckCompareTo<T>(ref int a, T t1, T t2) where T : IComparable
        {
            // Only the first non-zero result counts, so a chain of calls compares keys in order.
            // For example, names "a" and "b" give a negative value, and a later type comparison
            // leaves it unchanged.
            if (a == 0)
            {
                // Two nulls compare equal. With a value-type T these null checks never match, and
                // CompareTo decides.
                if (t1 == null && t2 == null)
                {
                    a = 0;
                    return;
                }
                if (t1 == null)
                {
                    a = -1;
                    return;
                }
                if (t2 == null)
                {
                    a = 1;
                    return;
                }

                a = t1.CompareTo(t2);
            }
        }

        #endregion Protected statics methods

        #region Public methods

        /// <summary>
        /// Loads the object from xml.
        /// </summary>
        /// <param name="node">
        /// The node,
        /// </param>
        public virtual void Load(XmlNode node)
        {
        }

        /// <summary>
        /// Stores the object. Does nothing here.
        /// </summary>
        public static void Store()
        {
        }

        #endregion Public methods

        #region Non-Public methods

        /// <summary>
        /// Loads properties for static fields or types.
        /// </summary>
        protected static void LoadValues()
        {
        }

        /// <summary>
        /// Stores properties for static fields or types.
        /// </summary>
        protected static void StoreValues()
        {
        }

        #endregion Non-Public methods

        #region Public properties

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if the object is empty; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsEmpty
        {
            // The base object counts as empty until a derived class says otherwise.
            get { return true; }
        }

        #endregion Public properties

        #region Class protected

        /// <summary>
        /// Copies from the specified source.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        protected virtual void CopyFrom(TemplateObjectBase source)
        {
            // Copying from itself is skipped. The tag reference is shared with the source, not
            // cloned.
            if (source != this)
            {
                _unique = source._unique;
                _tag = source._tag;
                _commitState = source._commitState;
            }
        }

        #endregion Class protected
    }
}
