/*
 * A List of WebUser objects with List's three constructors, plus a count of distinct categories
 * and a comma-joined list of user names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement
    {
    public class WebUserCollection : List<WebUser>
        {

        public WebUserCollection()
            {
            }

        public WebUserCollection(IEnumerable<WebUser> collection)
            : base(collection)
            {
            }

        public WebUserCollection(Int32 capacity)
            : base(capacity)
            {
            }

        /// <summary>
        /// Adds each lowercased CategoryName to a set, so case is ignored: "Staff", "staff" and
        /// "Admin" give 2. An empty list gives 0, and a null CategoryName throws when it is
        /// lowercased.
        /// </summary>
        public Int32 CategoryCount
            {
            get
                {
                HashSet<String> lo_list = new HashSet<String>();
                foreach (WebUser lo_item in this)
                    {
                    lo_list.Add(lo_item.CategoryName.ToLowerInvariant());
                    }
                return lo_list.Count;
                }
            }

        /// <summary>
        /// Uses the List indexer, so an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public WebUser GetItem(int index)
            {
            return base[index];
            }

        /// <summary>
        /// Puts ", " before every name except the first: users A and B give "A, B". An empty
        /// collection gives an empty string, and the final Trim also removes spaces at the outer
        /// ends.
        /// </summary>
        public String ToStringIntelliWithUsers()
            {
            StringBuilder lo_list = new StringBuilder();
            if (this.Count > 0)
                {
                Int32 li_count = 0;
                foreach (WebUser lo_item in this)
                    {
                    if (li_count > 0)
                        {
                        lo_list.Append(", ");
                        }
                    lo_list.AppendFormat("{0}", lo_item.NameIntelli);
                    li_count++;
                    }
                }
            return lo_list.ToString().Trim();
            }
        }
    }
