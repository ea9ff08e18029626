/*
 * Converts a char to one byte: codes above 127 are looked up in a fixed table, and other codes are
 * used as they are.
 */
namespace PrivoMex
{
    class UTFcode
    {
        /// <summary>
        /// Each row is {input char code, output byte}, and several input codes can share one output
        /// value.
        /// </summary>
        static short[,] UTF2LCD_Tab = { 
            {281, 1}, {243, 2}, {261, 3}, {347, 4}, {322, 5}, {380, 6}, {378, 6}, {263, 7}, {324, 8},
            {280, 1}, {211, 2}, {260, 3}, {346, 4}, {321, 5}, {379, 6}, {377, 6}, {262, 7}, {323, 8},
            {176, 223},
            {1049, 166}, {1062, 225}, {1059, 169}, {1050, 75}, {1045, 69}, {1053, 72}, {1043, 161}, {1064, 172},
            {1065, 226}, {1047, 164}, {1061, 88}, {1066, 173}, {1060, 170}, {1067, 174}, {1042, 66}, {1040, 65},
            {1055, 168}, {1056, 80}, {1054, 79}, {1051, 167}, {1044, 224}, {1046, 163}, {1069, 175}, {1071, 177},
            {1063, 171}, {1057, 67}, {1052, 77}, {1048, 165}, {1058, 84}, {1068, 98}, {1041, 160}, {1070, 176},
            {1025, 162},
            {1081, 185}, {1094, 229}, {1091, 121}, {1082, 186}, {1077, 101}, {1085, 189}, {1075, 180}, {1096, 193},
            {1097, 230}, {1079, 183}, {1093, 120}, {1098, 194}, {1092, 228}, {1099, 195}, {1074, 179}, {1072, 97},
            {1087, 190}, {1088, 112}, {1086, 111}, {1083, 187}, {1076, 227}, {1078, 182}, {1101, 197}, {1103, 199},
            {1095, 192}, {1089, 99}, {1084, 188}, {1080, 184}, {1090, 191}, {1100, 196}, {1073, 178}, {1102, 198},
            {1105, 181}
	    };

        public static byte UTF2LCD(char c)
        {
            // Codes up to 127 skip the table. Other codes are matched by a linear scan, and the
            // first matching row wins. Length / 2 gives the row count because Length counts both
            // columns.
            if (c > 127)
                for (int i = 0; i < UTF2LCD_Tab.Length / 2; i++)
                    if (UTF2LCD_Tab[i, 0] == c)
                        return (byte)UTF2LCD_Tab[i, 1];
            // A code above 127 with no row in the table is cast directly. In an unchecked context
            // that keeps the low 8 bits, so 300 becomes 44.
            return (byte)c;
        }
    }
}
