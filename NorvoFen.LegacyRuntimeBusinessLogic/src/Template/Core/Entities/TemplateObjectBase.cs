/*
 * Base for the template entities. It keeps the owning TemplateProject, some per-object state that
 * CopyFrom carries over, and a helper for building multi-key comparisons. Subclasses override Load
 * and IsEmpty; by default, an object reports itself as empty.
 */
using System;
using System.Xml;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities
{
    public class TemplateObjectBase : IEmpty
    {
        private CommitState _commitState;
        private object _tag;
        private int _unique;

        protected TemplateObjectBase(TemplateProject templateProject)
        {
            TemplateProject = templateProject;
        }

        /// <summary>
        /// Set only at construction; ItemTemplate.Clone passes it on to the copy.
        /// </summary>
        protected TemplateProject TemplateProject { get; private set; }

        #region Public Properties

        public virtual bool IsEmpty
        {
            get { return true; }
        }

        #endregion Public Properties

        #region Protected Methods and Functions

        /// <summary>
        /// Each call acts only while a is still 0, so chained calls compare keys in order and the
        /// first difference wins. Null sorts before any value, and two nulls count as equal.
        /// </summary>
        protected static void CheckCompareTo<T>(ref int a, T t1, T t2) where T : IComparable
        {
            if (a == 0)
            {
                if (t1 == null && t2 == null)
                {
                    a = 0;
                }
                else if (t1 == null)
                {
                    a = -1;
                }
                else if (t2 == null)
                {
                    a = +1;
                }
                else
                {
                    a = t1.CompareTo(t2);
                }
            }
        }

        #endregion Protected Methods and Functions

        #region Public Methods and Functions

        public virtual void Load(XmlNode node)
        {
        }

        public void Store()
        {
        }

        #endregion Public Methods and Functions

        #region Methods and Functions

        protected virtual void CopyFrom(TemplateObjectBase source)
        {
            // Copying an object onto itself is skipped.
            if (source != this)
            {
                _unique = source._unique;
                _tag = source._tag;
                _commitState = source._commitState;
            }
        }

        #endregion Methods and Functions
    }
}
