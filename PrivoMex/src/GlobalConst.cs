/*
 * Static lookup tables for IO channel labels and the selectable communication baud rates.
 */
using System;

namespace PrivoMex
{
    public class GlobalConst
    {

        public GlobalConst()
        {
        }

        public static String[] IONames = { "DI", "AI", "DQ", "AQ" };
        public static String[] IOTypes = { "DI", "AI", "DO", "AO" };

        /// <summary>
        /// BoudrateName[i] is the display label for Boudrate[i], so both arrays must keep the same
        /// length and order.
        /// </summary>
        public static string[] BoudrateName = { "9600", "14.4k", "19.2k", "28.8k", "38.4k", "57.6k", "76.8k", "115.2k", "230.4k", "250k", "0.5M" };
        public static uint[] Boudrate = { 9600, 14400, 19200, 28800, 38400, 57600, 76800, 115200, 230400, 250000, 500000 };
    }
}
