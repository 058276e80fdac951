using System.Windows.Controls;
using System.Windows.Media;

namespace LanleVio.Util
{
    /// <summary>
    /// The program's colour palette, by index, and the on/off colouring of buttons and text boxes.
    /// 0 black, 1 red, 2 green (LED on), 3 orange, 4 white, 5 dark grey (off, unselected),
    /// 6 orange (selected), 7 light grey.
    /// </summary>
    public static class BrushUtil
    {
        public const int BrushIndex_Bg_R = 1;
        public const int BrushIndex_Normal = 5;
        public const int BrushIndex_Bg = 6;
        public const int BrushIndex_Dark = 7;

        private static readonly Brush[] brushes = CreateBrushes(
            Colors.Black,
            Color.FromRgb(0xBE, 0x00, 0x00),
            Color.FromRgb(0x00, 0x99, 0x00),
            Color.FromRgb(0xF0, 0x5B, 0x2C),
            Colors.White,
            Color.FromRgb(0x3C, 0x3C, 0x3C),
            Color.FromRgb(0xF0, 0x5B, 0x2C),
            Colors.LightGray);

        private static Brush[] CreateBrushes(params Color[] colors)
        {
            Brush[] result = new Brush[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                SolidColorBrush brush = new SolidColorBrush(colors[i]);
                brush.Freeze();
                result[i] = brush;
            }
            return result;
        }

        public static Brush GetBrush(int index)
        {
            return brushes[index];
        }

        /// <summary>
        /// Background brush index when flag is 1, else the normal background.
        /// </summary>
        public static void FreshBtnColor(Control btn, int flag, int index)
        {
            btn.Background = flag == 1 ? GetBrush(index) : GetBrush(BrushIndex_Normal);
        }

        /// <summary>
        /// As FreshBtnColor, with the text ON for flag 1 and OFF otherwise.
        /// </summary>
        public static void FreshBtTextAndColor(ContentControl btn, int flag, int index)
        {
            FreshBtnColor(btn, flag, index);
            btn.Content = flag == 1 ? "ON" : "OFF";
        }

        public static void FreshTextBoxColor(Control tb, int flag, int index)
        {
            FreshBtnColor(tb, flag, index);
        }
    }
}
