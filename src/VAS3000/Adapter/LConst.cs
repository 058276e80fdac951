using System.Text;
using System.Windows.Controls;

namespace VAS3000.Adapter
{
    /// <summary>
    /// Input checks for name boxes: characters below 32 are dropped, and a name keeps only what
    /// fits in its 16 bytes.
    /// </summary>
    public static class LConst
    {
        public const int Len_Name = 16;

        /// <summary>
        /// Keeps printable ASCII (32 to 126) only.
        /// </summary>
        public static void inputCheckValid32(TextBox tb)
        {
            if (tb == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (char c in tb.Text)
            {
                if (c >= 32 && c < 127) sb.Append(c);
            }
            setText(tb, sb.ToString());
        }

        /// <summary>
        /// Drops control characters and cuts the text where its UTF-8 bytes would pass 16.
        /// </summary>
        public static void inputCheckUTF8Valid32(TextBox tb)
        {
            if (tb == null) return;
            StringBuilder sb = new StringBuilder();
            int len = 0;
            foreach (char c in tb.Text)
            {
                if (c < 32) continue;
                int n = Encoding.UTF8.GetByteCount(c.ToString());
                if (len + n > Len_Name) break;
                len += n;
                sb.Append(c);
            }
            setText(tb, sb.ToString());
        }

        private static void setText(TextBox tb, string text)
        {
            if (tb.Text == text) return;
            int caret = tb.CaretIndex;
            tb.Text = text;
            tb.CaretIndex = System.Math.Min(caret, text.Length);
        }
    }
}
