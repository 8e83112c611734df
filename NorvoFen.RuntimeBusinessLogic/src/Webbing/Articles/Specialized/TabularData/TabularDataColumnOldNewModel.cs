/*
 * Pairs a column's state before (Old) and after (New) an edit. A null Old marks a column that had
 * no earlier position, and reorder mapping skips it.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    [DebuggerDisplay("Old {OldString} → New {NewString}")]
    public class TabularDataColumnOldNewModel
    {
        #region AutoProperties (2) 

        public TabularDataColumnModel Old { get; set; }

        public TabularDataColumnModel New { get; set; }

        #endregion AutoProperties 

        #region Properties (2) 

        /// <summary>
        /// Private text for DebuggerDisplay, such as "2 Price (Number)", or "(null)" when that side
        /// is missing.
        /// </summary>
        private string OldString
        {
            get
            {
                if (Old != null)
                {
                    return $"{Old.Index} {Old.Name} ({Old.Type})";
                }
                else
                {
                    return "(null)";
                }
            }
        }

        private string NewString
        {
            get
            {
                if (New != null)
                {
                    return $"{New.Index} {New.Name} ({New.Type})";
                }
                else
                {
                    return "(null)";
                }
            }
        }

        #endregion Properties 
    }
}
