using System.Collections.ObjectModel;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Turns the picked colours of a selective colour effect into its binary parameter.
    /// </summary>
    public static class SelectiveColorHelper
    {
        /// <summary>
        /// Four bytes a colour, alpha, red, green and blue, in the list's order; no colours give
        /// an empty array.
        /// </summary>
        public static byte[] SelectiveColorItemListToByteArray(ObservableCollection<SelectiveColorItem> items)
        {
            byte[] bytes = new byte[items.Count * 4];
            for (int i = 0; i < items.Count; i++)
            {
                bytes[i * 4] = items[i].Color.A;
                bytes[i * 4 + 1] = items[i].Color.R;
                bytes[i * 4 + 2] = items[i].Color.G;
                bytes[i * 4 + 3] = items[i].Color.B;
            }
            return bytes;
        }
    }
}
