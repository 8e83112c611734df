// 027's extension methods that MainController calls from its Upgrading.Global namespace (missing from the part).
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.Global
{
  internal static class GlobalExtensions
  {
    /// <summary>
    /// Returns a new array with the element appended; a null array counts as empty.
    /// </summary>
    public static T[] AddElement<T>(this T[] array, T element)
    {
      return (array ?? new T[0]).Concat(new[] { element }).ToArray();
    }

    /// <summary>
    /// Centers the form on the working area of the screen that holds it.
    /// </summary>
    public static void ReallyCenterToScreen(this Form form)
    {
      var area = Screen.FromControl(form).WorkingArea;
      form.Location = new Point(area.Left + (area.Width - form.Width) / 2, area.Top + (area.Height - form.Height) / 2);
    }
  }
}
