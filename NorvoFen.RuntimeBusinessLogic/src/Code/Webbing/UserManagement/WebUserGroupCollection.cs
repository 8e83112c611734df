/*
 * Holds web user groups in an ArrayList, with typed access and a membership test that matches
 * groups by ID rather than by instance.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement {
    [ComVisible(true)]
    public class WebUserGroupCollection : ArrayList {
        #region Constructors

        public WebUserGroupCollection() {
        }

        public WebUserGroupCollection(ICollection collection) : base(collection) {
        }

        public WebUserGroupCollection(int capacity) : base(capacity) {
        }

        #endregion

        #region Methods

        public WebUserGroup GetItem(int index) {
            return this[index];
        }

        public int Add(WebUserGroup value) {
            return base.Add(value);
        }

        /// <summary>
        /// An item that is not a WebUserGroup becomes null through the cast and is therefore
        /// reported as absent.
        /// </summary>
        public override bool Contains(object item) {
            return this.Contains(item as WebUserGroup);
        }

        /// <summary>
        /// A different instance with the same ID counts as present; null is never found.
        /// </summary>
        public bool Contains(WebUserGroup userGroup) {
            if (userGroup == null) {
                return false;
            }

            foreach (WebUserGroup webUserGroup in this) {
                if (userGroup.ID == webUserGroup.ID) {
                    return true;
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Hides the base indexer; the getter returns null for an entry that is not a WebUserGroup.
        /// </summary>
        public new WebUserGroup this[int index] {
            get { return base[index] as WebUserGroup; }
            set { base[index] = value; }
        }
    }
}
