/*
 * Implements the generic block that the editor draws as a box with pins down both sides. A block
 * is built either from a database row, whose child rows become its pins and whose C source
 * signature sets its memory need, or from a name and description with empty pin lists. Copying and
 * serialization carry Id and Mem on top of the base object's state. Paint lays out the body, title
 * band and pins from the sizes in Configuration.
 */
namespace PrivoMex
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Data;

    public class Basic : Object
    {             
        public int Id;
        
        public Basic()
        {
        }

        public Basic(DataRow dr, ObjectType t, Macro pm) : base(t, pm)
        {
            Id = int.Parse(dr["id"].ToString());
            Name = dr["name"].ToString();
            this.Description = dr["description"].ToString();
            string s = "Basic_IO";
            if (t == ObjectType.Macro) s = "Macro_MIO";
            // Pins come from the child relation "Basic_IO", except for macros, which use
            // "Macro_MIO".
            DataRow[] dri = dr.GetChildRows(dr.Table.ChildRelations[s]);
            
            for(int i = 0; i < dri.Length; i++)
            {
                string st = dri[i]["type"].ToString();
                int ind = 0;
                // Finds the index of the row's type text in IOConst.IOTypes. An unmatched type
                // keeps index 0.
                for(int j = 0; j < 4; j++)
                {
                    if (IOConst.IOTypes[j] == st) { ind = j; break; }
                }
                // ind/2*2 maps both input types to 0 and both output types to 2. The new pin's
                // number is the count of both types already on that side, so pins of one side are
                // numbered consecutively. Indices 0 and 1 go to I_list, and the others go to
                // O_list.
                IOPin iop = new IOPin((IOType)ind, noIO[ind / 2 * 2] + noIO[ind / 2 * 2 + 1], (PinOrient)(ind / 2 * 2), dri[i]["shortDescription"].ToString(),dri[i]["description"].ToString(), dri[i]["format"].ToString(), this);
                noIO[ind] ++;
                if (ind <= 1) I_list.Add(iop);
                else O_list.Add(iop);
            }         
            //ищем в source:
            string src = dr["source"].ToString();
            Mem = 0;
            // Scans only the parameter list between the first "(" and the following ")", or to the
            // end if ")" is missing. Each "API_Global" found adds 1 when "Digital" follows it, and
            // 32 otherwise. Skipping its 10 characters keeps the same match from being counted
            // twice. For example, the alarm signature has one API_GlobalAlarm, which gives Mem 32.
            // Without "(", Mem stays 0.
            if (src.Length > 0)
            {
                int j1 = src.IndexOf("(");
                int j2 = j1 < 0 ? -1 : src.IndexOf(")", j1);
                if (j2 < 0) j2 = src.Length;
                while (j1 < src.Length -1 && j1 >=0 )
		        {
			        j1 = src.IndexOf("API_Global", j1);
			        if (j1 < 0 || j1 >= j2) break;
			        j1 += 10;
			        if (src.IndexOf("Digital", j1) == j1) Mem += 1;
                    else Mem += 32;
                }   
            }
        }
     
        public Basic(ObjectType t, string name, string descr, Macro pm)
            : base(t, pm)
        {
            sobj = new SerializedObject();
            this.Description = descr;
            isSelected = false;
            Name = name;
            I_list = new ArrayList();
            O_list = new ArrayList();
        }

        public override void CopyInstance(ref Object obj)
        {
            base.CopyInstance(ref obj);
            // Throws InvalidCastException if the target is not a Basic.
            Basic ba = (Basic)obj;
            ba.Id = Id;
            ba.Mem = Mem;
        }

        public override int Width
        {
            get { return Configuration.SizeOfPin.X * 2 + Configuration.ObjectWidth; }
        }

        public override int Height
        {
            get
            {
                // The taller pin column sets the height. For example, 4 inputs, 2 outputs and a
                // pin height of 10 give 18 + 4*15 = 78.
                int m = Math.Max(I_list.Count, O_list.Count);  
                return 18 + m * (Configuration.SizeOfPin.Y + 5); 
            }
        }
                     
        public override void Serialize()
        {
            base.Serialize();     
            sobj.id = Id;
        }

        public override void Deserialize(SerializedObject so, Macro pm, bool create)
        {
            base.Deserialize(so, pm, create);
            Id = sobj.id;
            // Pins of blocks other than projects always come back collapsed.
            if (ObjType != ObjectType.Project)
            {
                foreach (IOPin iop in I_list) iop.isExpanded = false;
                foreach (IOPin iop in O_list) iop.isExpanded = false;
            }
        }

        /// <summary>The width of the body between the pins.</summary>
        protected virtual int BodyWidth
        {
            get { return Configuration.ObjectWidth; }
        }

        /// <summary>The body's colour while not selected.</summary>
        protected virtual Color BodyColor
        {
            get { return ObjType == ObjectType.Alarm ? Configuration.AlarmColor : Configuration.BasicColor; }
        }

        public override void Paint(System.Drawing.Graphics g)
        {
            System.Drawing.Pen pen = new System.Drawing.Pen(Color.Black, 1);
            System.Drawing.Font f = new System.Drawing.Font("Microsoft Sans Serif", 8, FontStyle.Bold);
            System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
            sf.Alignment = StringAlignment.Center;
            
            // The body sits between the two pin columns, so it starts one pin width to the right.
            Rectangle rt = new Rectangle(RealLocation.X + Configuration.SizeOfPin.X, RealLocation.Y, BodyWidth, Height);
            g.FillRectangle(new SolidBrush(isSelected ? Configuration.ObjSelColor : BodyColor), rt);

            g.DrawRectangle(pen, rt);
            // A 15-pixel title band holds the name, centred.
            g.FillRectangle(new SolidBrush(Configuration.ObjTitleBeldColor), RealLocation.X + Configuration.SizeOfPin.X, RealLocation.Y, BodyWidth, 15);            
            RectangleF rtf = new RectangleF(RealLocation.X + Configuration.SizeOfPin.X, RealLocation.Y + 1,  BodyWidth, 14);
            g.DrawString(Name, f, new SolidBrush(Configuration.ObjTitleFontColor), rtf, sf);

            for (int i = 0; i < I_list.Count; i++) ((IOPin)I_list[i]).Paint(g, this.RealLocation.X, this.RealLocation.Y, BodyWidth);
            for (int i = 0; i < O_list.Count; i++) ((IOPin)O_list[i]).Paint(g, this.RealLocation.X, this.RealLocation.Y, BodyWidth);
            
            // The selection outline spans the full width, including both pin columns.
            if (isSelected) g.DrawRectangle(pen, RealLocation.X, RealLocation.Y, Width, Height);
        }
    }
}
