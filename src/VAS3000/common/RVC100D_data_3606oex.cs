/*
 * Holds a device's input channel names, per-input and per-output enable flags, and a 16 × 20
 * routing flag matrix. The defaults set every flag to 1 and name the inputs INPUT01 to INPUT12 and
 * D-INPUT01 to D-INPUT08. The constructor and Res apply the same defaults, with Res reusing the
 * arrays the field initializers created. Copy takes flags, names, device name and screensaver
 * state from another instance.
 */
using System;
using DSP;
using System.Windows.Controls;
using VAS3000.PagesLevelII;

namespace VAS3000.common
{
    [Serializable]
    public  class RVC100D_data_3606oex : VAS3000.PagesLevelII.IOCommon
    {
        public bool Screensaver_ACT=false;
        public string[] Input_channel_name = new string[20];
        /// <summary>
        /// 20 default names, 12 analog followed by 8 digital, matching the sizes of
        /// Input_channel_name and Input_channel_flag.
        /// </summary>
        public string[] Default_Input_channel_name = new string[] { "INPUT01", "INPUT02", "INPUT03", "INPUT04", "INPUT05", "INPUT06", "INPUT07", "INPUT08", "INPUT09", "INPUT10", "INPUT11", "INPUT12", "D-INPUT01", "D-INPUT02", "D-INPUT03", "D-INPUT04", "D-INPUT05", "D-INPUT06", "D-INPUT07", "D-INPUT08" };
        public byte[] Input_channel_flag = new byte[20];
        public byte[] Output_channel_flag = new byte[16];
        /// <summary>
        /// 16 rows of 20 flags each, the same counts as the output and input arrays.
        /// </summary>
        public byte[][] Routting_control_flag = new byte[16][];
        /// <summary>
        /// Not set by the constructor, Res or Copy.
        /// </summary>
        public int CDevice_appid;
        public RVC100D_data_3606oex()
        {
            for (int i = 0; i < Input_channel_flag.Length; i++)
            {
                Input_channel_flag[i] = 1;
            }
            for (int i = 0; i < Output_channel_flag.Length; i++)
            {
                Output_channel_flag[i] = 1;
            }
            for (int i = 0; i < Routting_control_flag.Length; i++)
            {
                Routting_control_flag[i] = new byte[20];
                for (int j = 0; j < Routting_control_flag[i].Length; j++)
                {
                    Routting_control_flag[i][j] = 1;
                }
            }
            for (int i = 0; i < 20; i++)
            {
                Input_channel_name[i] = Default_Input_channel_name[i];
            }
            setDevName("RVC-2000");
        }
        /// <summary>
        /// Resets flags and names in place without reallocating. Screensaver_ACT keeps its value.
        /// </summary>
        public void Res()
        {
            for (int i = 0; i < Input_channel_flag.Length; i++)
            {
                Input_channel_flag[i] = 1;
            }
            for (int i = 0; i < Output_channel_flag.Length; i++)
            {
                Output_channel_flag[i] = 1;
            }
            for (int i = 0; i < Routting_control_flag.Length; i++)
            {
                for (int j = 0; j < Routting_control_flag[i].Length; j++)
                {
                    Routting_control_flag[i][j] = 1;
                }
            }
            for (int i = 0; i < 20; i++)
            {
                Input_channel_name[i] = Default_Input_channel_name[i];
            }
            setDevName("RVC-2000");
        }
        public void Copy(RVC100D_data_3606oex CP)
        {
            for (int i = 0; i < Input_channel_flag.Length; i++)
            {
                Input_channel_flag[i] = CP.Input_channel_flag[i];
            }
            for (int i = 0; i < Input_channel_name.Length; i++)
            {
                Input_channel_name[i] = CP.Input_channel_name[i];
            }
            for (int i = 0; i < Output_channel_flag.Length; i++)
            {
                Output_channel_flag[i] = CP.Output_channel_flag[i];
            }
            // The row count comes from Output_channel_flag, which has 16 entries, the same number
            // of rows as Routting_control_flag.
            for (int i = 0; i < Output_channel_flag.Length; i++)
            {
                for (int j = 0; j < Routting_control_flag[i].Length; j++)
                {
                    Routting_control_flag[i][j] = CP.Routting_control_flag[i][j];
                }
            }
            // Assigns the source's name array by reference, so both objects share it afterwards,
            // while the other fields are copied element by element.
            m_DeviceName = CP.m_DeviceName;
            Screensaver_ACT = CP.Screensaver_ACT;
        }

    }
}
