/*
 * Plain data classes that carry the diagram, the project settings and the editor configuration
 * through binary serialization. A SerializedProject reaches the whole diagram through its top
 * macro, which lists its objects and connections. Objects, pins, connections and registers point
 * back at their owning macro, object or block, so the stored graph has cycles and shared
 * references. The formatter keeps these as references rather than copies.
 */
using System;
using System.Collections;
using System.Drawing;

namespace PrivoMex
{
    /// <summary>
    /// Serialized forms of the diagram, written with BinaryFormatter: a project file holds one
    /// SerializedProject, the clipboard a CopyElements. Parent points back at the live object
    /// built from the form while a file is read, so it is never written.
    /// </summary>
    [Serializable]
    public class SerializedObject
    {
        public int Mem;
        public int id;
        public bool isMirrored;
        public ObjectType ObjType;
        public Point RealLocation;
        public string Name;
        public string Description;
        /// <summary>
        /// An int array whose length is set by whoever fills it; a fresh instance leaves it null.
        /// </summary>
        public int[] noIO;
        /// <summary>
        /// Untyped lists, so the element type is not enforced here and readers must cast each
        /// entry.
        /// </summary>
        public ArrayList I_list;
        public ArrayList O_list;
        /// <summary>
        /// Back reference to the containing macro; together with the macro's Objects list it forms
        /// a cycle in the graph.
        /// </summary>
        public SerializedMacro ParentMacro;
        [NonSerialized]
        public object Parent;
    }

    [Serializable]
    public class SerializedMacro : SerializedObject
    {
        /// <summary>
        /// Objects and ConnectionsList hold the macro's contents; nested macros appear here as
        /// SerializedMacro entries, giving the tree its depth.
        /// </summary>
        public ArrayList Objects;
        public ArrayList ConnectionsList;
        public int ExpandedRealWidth;
        public int ExpandedRealHeight;
        public int RealWidth;
    }

    [Serializable]
    public class SerializedProject
    {
        /// <summary>
        /// Root macro of the diagram; every object and connection of the project is reached from
        /// it.
        /// </summary>
        public SerializedMacro smac;
        public ObjectType ObjType;
        public int Mem;
        public string deviceName;
        public int modbus;
        public int calendar;
        /// <summary>
        /// Untyped list; its contents are whatever the saving code put there.
        /// </summary>
        public ArrayList LibrariesPaths;
        [NonSerialized]
        public object Parent;
    }

    [Serializable]
    public class SerializedConnection
    {
        public SerializedIOPin from;
        public SerializedIOPin to;
        /// <summary>
        /// A new instance starts with six points at the origin; a read instance gets whatever array
        /// was written, of any length.
        /// </summary>
        public PointF[] LinesPoints = new PointF[6];
        public bool isVirtual;
        public int priority;
        public SerializedMacro ParentMacro;
    }

    [Serializable]
    public class SerializedIOPin
    {
        public int Nr;
        public string Name;
        /// <summary>
        /// Pin-to-object link; with ConnectionList and each connection's from and to fields it
        /// forms further cycles.
        /// </summary>
        public SerializedObject ParentObject;
        /// <summary>
        /// Connections attached to this pin, shared by reference with the owning macro's
        /// ConnectionsList.
        /// </summary>
        public ArrayList ConnectionList;
        public IOType IOType;
        public bool isMacroPin;
        public bool isMirrored;
        public ValFormat Format;
        public PinOrient orient;
        public int Value;
        public string ShortDescrLabel;
        public string DescriptionLabel;
        public float scaleIO;
        public float translateIO;
        [NonSerialized]
        public object Parent;
    }

    /// <summary>
    /// A variable block; sobj holds its object part.
    /// </summary>
    [Serializable]
    public class SerializedRegisters : SerializedObject
    {
        public SerializedObject sobj;
        public bool Restore;
        public SubType SType;
        public bool isMinimalized;
        public int Index;
        public int UID;
        public bool isCalendarReg;
        public bool isTrendLog;
        public int Rank;
        /// <summary>
        /// The registers of this block; each entry's ParentReg points back here.
        /// </summary>
        public ArrayList Regs;
    }

    /// <summary>
    /// One register (value cell) of a variable block.
    /// </summary>
    [Serializable]
    public class SerializedRegister
    {
        public SerializedObject sobj;
        public ObjectType ObjType;
        public SubType SType;
        public string Addr;
        /// <summary>
        /// Back reference to the owning block.
        /// </summary>
        public SerializedRegisters ParentReg;
        public int DefVal;
        public ValFormat Format;
        public bool Autoreset;
    }

    /// <summary>
    /// The settings of Privomex.cnf, one field for each that Configuration saves.
    /// </summary>
    [Serializable]
    public class SerializedConfiguration
    {
        public Color SelectingFrameColor;
        public Color ObjTitleBeldColor;
        public Color ObjTitleFontColor;
        public Color BasicColor;
        public Color MacroColor;
        public Color DeviceColor;
        public Color AlarmColor;
        public Color ObjSelColor;
        public Color PanelColor;
        public int ObjectWidth;
        public Color AnalogTitleBeldColor;
        public Color DigitalTitleBeldColor;
        public Color AnalogTitleFontColor;
        public Color DigitalTitleFontColor;
        public Color AnalogColor;
        public Color DigitalColor;
        public Color CalendarColor;
        public Color TrendLogFontColor;
        public int RegisterWidth;
        /// <summary>
        /// A new instance starts with four Color.Empty entries until the configuration fills them.
        /// </summary>
        public Color[] IOColor = new Color[4];
        public Color IOSelColor;
        public Point SizeOfExpandedPin;
        public Point SizeOfPin;
        public Point SizeOfRegPin;
        public Color CurrentConnectionLineColor;
        public Color ConnectionLineColor;
        public Color SelectedConnectionLineColor;
        public int ConnectionLineSize;
        public int SelectedConnectionLineSize;
        public Color ValuesNameColor;
        public Color ValuesFixedColor;
        public Color ValuesDecimalColor;
        public Color ValuesHexColor;
        public Color ValuesDigitalColor;
        public bool ShowConnectionPriority;
        public bool CollisionDetection;
        public bool ZoomOnScroll;
        public bool ShowVirtualConnection;
        public bool SnapRegisters;
        public bool CopyDescriptions;
        public bool EmulateIO;
        public bool OpenTestLog;
        public bool Restore;
        public DateTime lastVersionCheck;
        public bool CMDcompilation;
        public bool CodeOptimalization;
        public bool FirstRun;
        public byte Language;
        /// <summary>
        /// An int array, the same shape that ColorDialog.CustomColors takes.
        /// </summary>
        public int[] CustomColors;
    }
}
