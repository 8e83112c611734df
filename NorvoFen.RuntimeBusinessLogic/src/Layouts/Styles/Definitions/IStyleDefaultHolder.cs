/*
 * Exposes the sequence of StyleDefault values this holder provides.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

public interface IStyleDefaultHolder
{
    IEnumerable<StyleDefault> Defaults { get; }
}
