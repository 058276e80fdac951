/*
 * Declares EQFragType_DRAMEVAN, an enum of seven members with default values from EQ_QV (0) to
 * OtherType (6).
 */
using System.Windows;

namespace LanleVio.UICtrl
{
    public enum EQFragType_DRAMEVAN
    {
        EQ_QV,
        EQ_Gain,
        EQ_Freq,
        Delay_Ms,
        Delay_Meter,
        Delay_Feet,
        OtherType
    }
}
