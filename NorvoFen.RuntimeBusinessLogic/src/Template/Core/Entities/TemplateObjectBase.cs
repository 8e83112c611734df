/*
 * Base for template entities. It holds the owning TemplateProject and some per-object bookkeeping:
 * a unique number, a tag and a commit state. It supplies default behaviour that subclasses
 * override: IsEmpty returns true, and Load and Store do nothing. CopyFrom copies the bookkeeping
 * fields between instances. CheckCompareTo lets a subclass chain comparisons over several fields,
 * with the first difference deciding the result.
 */
using System;
using System.Xml;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
    /// <summary>
    /// A base class for all template objects
    /// </summary>
    public class TemplateObjectBase : IEmpty
    {
        #region Private Fields
        
        private CommitState _commitState;
        private object _tag;
        private int _unique;

        #endregion
        
        #region Constructors

        protected TemplateObjectBase(TemplateProject templateProject)
        {
            TemplateProject = templateProject;
        }

        #endregion

        #region Property TemplateProject

        protected TemplateProject TemplateProject { get; private set; }

        #endregion

        #region Implementation of IEmpty

        /// <summary>
        /// Defaults to true, so a subclass that does not override this counts as empty.
        /// GridTemplate overrides it based on its name.
        /// </summary>
        public virtual bool IsEmpty
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Load and Store

        /// <summary>
        /// Does nothing here. GridTemplate overrides it and calls this base method before reading
        /// its own nodes.
        /// </summary>
        public virtual void Load(XmlNode node)
        {
        }

        public void Store()
        {
        }

        #endregion

        #region Method CopyFrom

        /// <summary>
        /// Copying an instance onto itself is skipped. A null source throws when _unique is read.
        /// Only the three base fields are copied, not TemplateProject.
        /// </summary>
        protected virtual void CopyFrom(TemplateObjectBase source)
        {
            if (source != this)
            {
                _unique = source._unique;
                _tag = source._tag;
                _commitState = source._commitState;
            }
        }

        #endregion

        #region Method CheckCompareTo<T>

        /// <summary>
        /// Helper method to simplify CompareTo() methods
        /// </summary>
        protected static void CheckCompareTo<T>(ref int compareResult, T t1, T t2) where T : IComparable
        {
            // Acts only while the result so far is 0, so a series of calls stops at the first
            // field that differs. Null sorts before non-null, and two nulls count as equal. For
            // value-type arguments such as an enum, the null checks are always false and the call
            // goes straight to CompareTo.
            if (compareResult == 0)
            {
                if (t1 == null)
                {
                    if (t2 == null)
                    {
                        compareResult = 0;
                    }
                    else
                    {
                        compareResult = -1;
                    }
                }
                else
                {
                    if (t2 == null)
                    {
                        compareResult = 1;
                    }
                    else
                    {
                        compareResult = t1.CompareTo(t2);
                    }
                }
            }
        }

        #endregion
    }
}
