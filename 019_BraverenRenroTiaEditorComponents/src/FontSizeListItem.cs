namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// One entry of the font panel's size list; its text is the size, which the panel parses
    /// back when the entry is chosen.
    /// </summary>
    internal class FontSizeListItem : System.Windows.Controls.TextBlock
    {
        public FontSizeListItem(int size)
        {
            Text = size.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
