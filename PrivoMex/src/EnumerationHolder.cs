/*
 * Declares ten plain enumerations with no logic or shared state; no member has an explicit value,
 * so each member's number is its position counting from 0.
 */
using System;
namespace PrivoMex
{
    #region [ ObjectType ]
    /// <summary>
    /// Implicit numbering makes Description 9, so inserting or reordering a member renumbers every
    /// member after it.
    /// </summary>
    public enum ObjectType
    {
        And,        //0
        Or,
        Basic,
        Macro,
        Device,
        Project,
        Variable,
        VarValue,
        Alarm,
        Description,
    }
    #endregion 
    #region [ PinOrient ]
    public enum PinOrient
    {
        Left,       //0
        Top,
        Right,
        /// <summary>
        /// Bottom is 3.
        /// </summary>
        Bottom
    }
    #endregion 
    #region [ IOType ]
    public enum IOType
    {
        DI, //0
        AI,
        DO,
        AO
    }
    #endregion 
    #region [ Mode ]
    public enum Mode
    {
        Edit, //0
        Compile,
        Deploy,
        Test,
        /// <summary>
        /// Offline is 4, the last Mode value.
        /// </summary>
        Offline
    }
    #endregion
    #region [ SubType ]
    public enum SubType
    {
        Digital,    //0
        Analog
    }
    #endregion
    #region [ MainItemType ]
    public enum MainItemType
    {
        DummyType,          //0
        StaticGroup,
        Variable,
        TimeRTC,
        DateRTC,
        Timehhmmss,
        DateDDMM,
        DateDDMMYY,
        EnumExt,
        Enum,
        Threshold,
        /// <summary>
        /// IconItem is 11; Enum is 9 and EnumExt is 8.
        /// </summary>
        IconItem
    }
    #endregion 
    #region [ TreeNodeItemType ]
    public enum TreeNodeItemType
    {
        MainPage,           //0
        MainPageItem,
        StaticItem
    }
    #endregion
    #region [ StaticItemType ]
    public enum StaticItemType
    {
        Text,           //0
        HLine,
        VLine,
        Frame,
        Rectangle,
        Ellipse,
        FilledEllipse,
        Polygon ,
        FilledPolygon ,
        Lines,
        Image,
        /// <summary>
        /// Animation is 11, after Image at 10.
        /// </summary>
        Animation
    }
    #endregion
    #region [ ValFormat ]
    public enum ValFormat
    {
        Fixed,          //0
        Decimal,
        Hex,
        Time,
        Date,
        /// <summary>
        /// Digital here is 5 and is distinct from SubType.Digital, which is 0.
        /// </summary>
        Digital
    }
    #endregion 
}
