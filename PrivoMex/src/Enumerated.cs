using PrivoMex.XML;

namespace PrivoMex
{
    /// <summary>
    /// The tables of enumerated items: the variable an item shows (Enumerated) and the value
    /// each of its static groups stands for (EnumValues).
    /// </summary>
    public class Enumerated
    {
        public static CtrlMain.EnumeratedDataTable EnumeratedTable = new CtrlMain.EnumeratedDataTable();
        public static CtrlMain.EnumValuesDataTable EnumValuesTable = new CtrlMain.EnumValuesDataTable();
    }
}
