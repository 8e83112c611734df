/*
 * A date picker that exposes its date through a generic value property, where an unchecked picker
 * reads as null. Assigning a value at or beyond either DateTime limit clears the check box instead
 * of storing a date.
 */
using System;
using System.Windows.Forms;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Windows.Common;
using NorvoFen.RuntimeGui;
using System.ComponentModel;

namespace NorvoFen.RuntimeGui.UI.Extended
{
    public class ExtendedDateTimePicker : DateTimePicker, IGetSetValue
    {
        #region IGetSetValue Members

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object ControlValue
        {
            get
            {
                // The date counts only while the check box is ticked; otherwise callers get null
                // rather than the date still shown.
                return this.Checked ? this.Value : null;
            }
            set
            {
                var dt = value.ToDateTime();
                // For example, DateTime.MinValue, or a value that converts to it, takes this
                // branch: the picker shows today's date, and the getter then reports null.
                if (dt <= DateTime.MinValue || dt >= DateTime.MaxValue)
                {
                    this.Value = DateTime.Now.Date;
                    this.Checked = false;
                }
                else
                {
                    this.Value = dt;
                    this.Checked = true;
                }
            }
        } 
        #endregion
    }
}
