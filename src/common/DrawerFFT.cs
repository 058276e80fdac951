using FFT;
using Lib.Controls;
using LanleVio.bean;

namespace LanleVio.common
{
    /// <summary>
    /// Feeds a channel's EQ bands from the device model to the FFT graph of DspPage. Bands 5..7
    /// are hidden on input channels (ResetShowLessEQ), as DspPage hides their rows; a channel whose
    /// whole EQ is bypassed is drawn from the flat parameters.
    /// </summary>
    public class DrawerFFT
    {
        private int eqCount;
        private FFTDrawer drawer;
        private bool showLess;

        public DrawerFFT(int eqCount, FFTDrawer drawer)
        {
            this.eqCount = eqCount;
            this.drawer = drawer;
            drawer.CEQNumber = eqCount;
            drawer.QTable = StrValueTables.QVFactorTable;
        }

        public void ResetShowLessEQ(bool showLess)
        {
            this.showLess = showLess;
        }

        public void drawEQ(Device device, int chPos)
        {
            for (int i = 0; i < eqCount; i++)
            {
                drawOneEQ(device, chPos, i, false);
            }
            drawer.Redraw();
        }

        public void drawOneEQ(Device device, int chPos, int eqPos, bool redraw)
        {
            bool flat = device.m_ChanelEdit[chPos].eqAll_bypas != 0;
            drawer.SetBand(eqPos, flat ? device.paramOfFlatEQ(eqPos, chPos) : device.paramOfEQ(eqPos, chPos),
                !(showLess && eqPos >= 5 && eqPos <= 7));
            if (redraw)
            {
                drawer.Redraw();
            }
        }
    }
}
