/*
 * Alert form that swaps in custom view info, picking the auto-height variant when the alert
 * control asks for it.
 */
using System.Windows.Forms;
using System.Drawing;
using DevExpress.XtraBars.Alerter;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomAlert {
	public class MyAlertForm : AlertForm {
		public MyAlertForm(Point location, IAlertControl control, AlertInfo info)
			: base(location, control, info) {
		}

		protected override AlertViewInfo CreateViewInfo() {
         // The control is obtained through ReflectionHelpers.GetField under the name "control"; a
         // null result falls back to MyAlertViewInfo.
         var control = ReflectionHelpers.GetField<IAlertControl>(this, "control");
			if (control != null && control.AutoHeight)
				return new MyAlertAutoHeightViewInfo(this);
			return new MyAlertViewInfo(this);
		}
	}
}
