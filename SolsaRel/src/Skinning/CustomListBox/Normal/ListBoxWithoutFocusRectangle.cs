namespace SolsaRel.Skinning.CustomListBox.Normal
{
    /// <summary>
    /// Skinned list box whose items never show the focus rectangle.
    /// </summary>
    public class ListBoxWithoutFocusRectangle : MyListBoxControl
    {
        public ListBoxWithoutFocusRectangle()
        {
            WantHideFocusRectangle = true;
        }
    }
}
