/*
 * Numbers the kinds of main page items; Binary passes its own member, value 8, to the base
 * constructor.
 */
using System;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    public enum MainPageItemType
    {
        DummyType = 0,
        StaticGroup = 1,
        Variable = 2,
        TimeRTC = 3,
        DateRTC = 4,
        Timehhmmss = 5,
        DateDDMM = 6,
        DateDDMMYY = 7,
        Binary = 8,
        Enum = 9,
        Threshold = 10,
        Link = 11,
        BinaryStaticGroup = 255
    };
}
