/*
 * Models one cell of a parent register as a diagram object with one input pin and one output pin,
 * which are digital or analog depending on the subtype. Paint draws the cell inside the parent
 * register's block. It shows the default value normally and the current value while a test runs,
 * and briefly darkens the cell when that value changes from the last one drawn. Serialize copies
 * the cell's state into its own SerializedRegister after base serialization, and Deserialize
 * restores it from one. Remove also detaches the cell from its parent register.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PrivoMex
{
    public class VarValue : Object
    {
        public SubType SType;
        public bool Autoreset;
        public Variable ParentReg; //parent register
        public ValFormat Format; //display format for fixed values
        public int Index; //binding to parent register (index)
        public int DefVal; //default value
        public int CurVal; //used during the test
        /// <summary>
        /// Value drawn by the previous test paint. TestInit seeds it and Paint updates it, so Paint
        /// can tell when CurVal has changed.
        /// </summary>
        private int lastCurVal; //used during the test
        /// <summary>
        /// Holder filled by Serialize. Each instance, including copies, gets its own.
        /// </summary>
        public SerializedRegister sreg;

        /// <summary>
        /// Defaults shared by both constructors: a fresh holder, Fixed format and no autoreset.
        /// </summary>
        private void Init()
        {
            sreg = new SerializedRegister();
            Format = ValFormat.Fixed;
            Autoreset = false;
        }

        public VarValue()
        {
            Init();
        }

        /// <summary>
        /// DefVal starts at zero. Init runs after the fields are set, so Format is always Fixed for
        /// a new cell.
        /// </summary>
        public VarValue(SubType st, int index, Variable p, Macro pm)
            : base(ObjectType.VarValue, pm)
        {
            SType = st;
            ParentReg = p;
            DefVal = 0;
            Index = index;
            Init();
            //output
            IOPin o, i;
            if (SType == SubType.Digital)
            {
                o = new IOPin(IOType.DO, 0, PinOrient.Bottom, "", "", "", this);
                i = new IOPin(IOType.DI, 0, PinOrient.Bottom, "", "", "", this);
                noIO[0] = 1; noIO[2] = 1;
            }
            else
            {
                o = new IOPin(IOType.AO, 0, PinOrient.Bottom, "", "", "", this);
                i = new IOPin(IOType.AI, 0, PinOrient.Bottom, "", "", "", this);
                noIO[1] = 1; noIO[3] = 1;
            }
            // Paint reads I_list[0] and O_list[0], so each list must hold this cell's pin at index
            // 0.
            I_list.Add(i);
            O_list.Add(o);
        }

        public override void CopyInstance(ref Object obj)
        {
            base.CopyInstance(ref obj);
            VarValue v = (VarValue)obj;

            // The copy gets a new holder instead of sharing this one, so serializing the copy
            // cannot overwrite the original's serialized fields.
            v.sreg = new SerializedRegister();
            v.SType = SType;
            v.Format = Format;
            v.Autoreset = Autoreset;

            v.DefVal = DefVal;
            v.Index = Index;
        }

        /// <summary>
        /// Remove the object
        /// </summary>
        public override void Remove()
        {
            // Base removal runs first, then the parent register drops this cell.
            base.Remove();
            //remove itself from parent register
            ParentReg.RemoveRegister(this);
        }

        /// <summary>
        /// Update link connections
        /// </summary>
        public void UpdateConnections()
        {
            // Refreshes every link attached to either pin so the drawn connections follow the
            // cell.
            foreach (IOPin input in I_list)
                foreach (Link conn in input.ConnectionList)
                    conn.Update();
            foreach (IOPin output in O_list)
                foreach (Link conn in output.ConnectionList)
                    conn.Update();
        }

        /// <summary>
        /// Initialize test
        /// </summary>
        public void TestInit()
        {
            // Starting from DefVal means the first test paint darkens the cell only if the running
            // value already differs from the default.
            lastCurVal = DefVal;
        }

        /// <summary>
        /// Paint on working area
        /// </summary>
        /// <param name="g">Graphics object</param>
        /// <param name="obj_x">X of the varblock</param>
        /// <param name="obj_y">Y of the varblock</param>
        /// <param name="count">Width of the register (number of variables)</param>
        public void Paint(Graphics g, int obj_x, int obj_y, int count)
        {
            // Outside a test the configured default is shown. During a test the live CurVal is
            // shown.
            int value = DefVal; //normal paint
            if (Configuration.InTest)
            {
                value = CurVal; //test running
            }

            Pen p = new Pen(Color.Black, 1);
            Font f1 = new System.Drawing.Font("Microsoft Sans Serif", 8, FontStyle.Bold),
                 f2 = new System.Drawing.Font("Microsoft Sans Serif", 8, FontStyle.Regular);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            if (ParentReg.SType == SubType.Digital)
            {
                SolidBrush tb = new SolidBrush(Configuration.ValuesDigitalColor),
                        sb = new SolidBrush(Color.Black);
                SolidBrush b = new SolidBrush(Configuration.DigitalColor); //normal digital
                if (isSelected) //object selected
                    b = new SolidBrush(Configuration.ObjSelColor);
                else if (ParentReg.isCalendarReg) //calendar register
                    b = new SolidBrush(Configuration.CalendarColor);
                // The change highlight overrides the selection and calendar colours. lastCurVal is
                // updated at once, so the dark fill lasts for just one paint unless the value
                // changes again.
                if (Configuration.InTest && value != lastCurVal) //new value during the test
                {
                    b = new SolidBrush(Color.DarkGray);
                    lastCurVal = value;
                }
                // Digital cells are laid out right to left after a 19-pixel margin. For example,
                // with count 8 and Index 0 the offset is (8-0-1)*RegisterWidth, so the cell sits
                // rightmost, while Index 7 sits at the margin.
                Rectangle rect = new System.Drawing.Rectangle(obj_x + 19 + (count - Index - 1) * Configuration.RegisterWidth,
                    obj_y + 15, Configuration.RegisterWidth, 33);
                g.FillRectangle(b, rect); //fill
                g.DrawRectangle(p, rect); //border around
                // Top strip shows the cell's index, and the value goes below the divider.
                g.DrawString(Index.ToString(), f2, sb, (float)(rect.X + Configuration.RegisterWidth / 2), (float)rect.Y, sf); //variable address
                g.DrawLine(p, rect.X, rect.Y + 13, rect.X + Configuration.RegisterWidth, rect.Y + 13); //divider line between name and value
                g.DrawString(value.ToString(), f1, tb, (float)(rect.X + Configuration.RegisterWidth / 2), (float)(rect.Y + 17), sf); //var value
                (I_list[0] as IOPin).Paint(g, rect.X, obj_y, Configuration.RegisterWidth);
                (O_list[0] as IOPin).Paint(g, rect.X, obj_y, Configuration.RegisterWidth);
            }
            else
            {
                // Analog cells use the register colour as the fill and pick the text colour from
                // the format.
                SolidBrush tb = new SolidBrush(Configuration.ValuesFixedColor),
                        sb = new SolidBrush(Configuration.AnalogColor);
                if (isSelected) //object selected
                    sb = new SolidBrush(Configuration.ObjSelColor);
                else if (ParentReg.isCalendarReg) //calendar register
                    sb = new SolidBrush(Configuration.CalendarColor);
                if (Configuration.InTest && value != lastCurVal) //new value during the test
                {
                    sb = new SolidBrush(Color.DarkGray);
                    lastCurVal = value;
                }
                // Fixed and any other unlisted format keep ValuesFixedColor.
                switch (Format)
                {
                    case ValFormat.Decimal:
                        tb = new SolidBrush(Configuration.ValuesDecimalColor);
                        break;
                    case ValFormat.Hex:
                        tb = new SolidBrush(Configuration.ValuesHexColor);
                        break;
                    case ValFormat.Time:
                        tb = new SolidBrush(Configuration.ValuesTimeColor);
                        break;
                    case ValFormat.Date:
                        tb = new SolidBrush(Configuration.ValuesDateColor);
                        break;
                }
                // The analog box ignores Index and count and spans the whole block width,
                // RegisterWidth plus 23.
                Rectangle rect = new System.Drawing.Rectangle(obj_x, obj_y + 15, Configuration.RegisterWidth + 23, 33);
                g.FillRectangle(sb, rect); //fill
                g.DrawRectangle(p, rect); //border around
                // The text rectangle starts 10 pixels below the box so the value sits lower inside
                // it.
                RectangleF r = new RectangleF(obj_x, obj_y + 25, Configuration.RegisterWidth + 23, 33);
                g.DrawString(Common.FormatValue(value, Format), f1, tb, r, sf); //var value
                (I_list[0] as IOPin).Paint(g, obj_x, obj_y, Configuration.RegisterWidth);
                (O_list[0] as IOPin).Paint(g, obj_x, obj_y, Configuration.RegisterWidth);
            }
        }

        /// <summary>
        /// Serialize to string
        /// </summary>
        public override void Serialize()
        {
            // Base serialization runs before sobj is copied into sreg alongside this cell's own
            // fields.
            base.Serialize();
            sreg.sobj = sobj;
            sreg.ObjType = sobj.ObjType;
            sreg.SType = SType;
            // The index is stored as text, and Deserialize parses it back with int.Parse, which
            // throws on non-numeric text.
            sreg.Addr = Index.ToString();
            // The parent is stored as a reference to the parent's own serialized holder.
            sreg.ParentReg = ParentReg.sregs;
            sreg.DefVal = DefVal;
            sreg.Format = Format;
            sreg.Autoreset = Autoreset;
        }

        /// <summary>
        /// Deserialize from serialized register instance
        /// </summary>
        /// <param name="sreg">Parsed register</param>
        /// <param name="pr">Parent Register</param>
        /// <param name="pm">Parent Macro block</param>
        /// <param name="create">Should the object be added to parent's list.</param>
        public void Deserialize(SerializedRegister sreg, Variable pr, Macro pm, bool create)
        {
            // The parent register is supplied by the caller rather than read from the holder, and
            // the restored Index must fit that parent's width for Paint's layout.
            base.Deserialize(sreg.sobj, pm, create);
            SType = sreg.SType;
            Index = int.Parse(sreg.Addr);
            ParentReg = pr;
            DefVal = sreg.DefVal;
            Format = sreg.Format;
            Autoreset = sreg.Autoreset;
        }
    }
}
