/*
 * Prints messages to the console: Log(message) gates on the private desEnable flag, which is fixed
 * at true, and Log(message, flag) prints only when flag is true.
 */
using System;

namespace LanleVio
{
    public static class ConsoleUtil
    {
        private static readonly bool desEnable = true;

        public static void Log(String message)
        {
            if (desEnable)
            {
                Console.WriteLine(message);
            }
        }

        public static void Log(String message, bool flag)
        {
            if (flag)
            {
                Console.WriteLine(message);
            }
        }
    }
}
