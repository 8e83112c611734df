/*
 * A plain list of layout header entries, with no behavior of its own.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation {
  public class LayoutHeaderInformationCollection : List<LayoutHeaderInformation> {
    public LayoutHeaderInformationCollection() {
    }
  }
}
