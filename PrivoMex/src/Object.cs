/*
 * Models the elements of a logic diagram and the project that holds them. Object carries a
 * position, a mirror flag and ordered lists of input and output pins. It can clone itself, mirror
 * or swap its pins and redraw their links, and write to or rebuild from a SerializedObject.
 * Project is a Macro built from a device description: it creates the top-level pins and keeps a
 * list of XML object libraries whose last entries line up with a list of user file paths. It also
 * turns itself into a library macro row, renames whole chains of linked pins, and counts trend-log
 * variables against the device limit. Serialize fills sobj and sproj, and Deserialize rebuilds
 * from them, reusing pins already built for a serialized pin record.
 */
namespace PrivoMex
{
	#region THE Object CLASS

	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using PrivoMex.XML;

	/// <summary>
	/// Base for diagram elements; the base Width, Height and Paint do nothing useful, so subclasses
	/// supply size and drawing and may extend CopyInstance, Serialize and Deserialize.
	/// </summary>
	public class Object
	{
		public int Mem;
		public bool isMirrored;
		public Point RealLocation;
		public String Name;
		public int[]  noIO;						// io[0] - di noi, io[1] - ai noi, io[2] - dout noi, io[3] - aout noi
		public ObjectType ObjType;
		public String Description;
		/// <summary>
		/// Both lists hold IOPin objects; SwapIO keeps a pin's position in its list equal to its
		/// Nr.
		/// </summary>
		public ArrayList		I_list;
		public ArrayList		O_list;
		/// <summary>
		/// Rename reaches the main form's panel through this, and Serialize links to its smac, so
		/// both need it set.
		/// </summary>
		public Macro			ParentMacro;
		protected MouseButtons	lastPressed;
		public bool isSelected = false;
		
		// for serialization
		public SerializedObject sobj;

		/// <summary>
		/// Leaves sobj, ObjType and ParentMacro unset; Deserialize assigns them, and Serialize
		/// needs sobj assigned first.
		/// </summary>
		public Object()
		{
			this.noIO    = new int[4];
			noIO[0] = noIO[1] = noIO[2] = noIO[3] = 0;
			this.I_list  = new ArrayList();
			this.O_list  = new ArrayList();
			this.isSelected = false;

		}

		public Object(ObjectType t, Macro pm)
		{
			sobj = new SerializedObject();
			this.isMirrored	= false;			
			this.ObjType	= t;
			this.ParentMacro= pm;
			this.noIO		= new int[4];
			this.noIO[0]	= this.noIO[1] = this.noIO[2] = this.noIO[3] = 0;
			this.I_list		= new ArrayList();
			this.O_list		= new ArrayList();

		}

		/// <summary>
		/// Fills an existing obj, whose noIO array and lists must already exist. Cloned pins get
		/// obj as parent and are appended, so a target that already has pins keeps them too.
		/// ParentMacro is shared, not cloned; Mem and isSelected are not copied.
		/// </summary>
		public virtual void CopyInstance(ref Object obj)
		{
			obj.sobj		= new SerializedObject();
			obj.Name		= this.Name;
			obj.isMirrored	= this.isMirrored;
			for (int i=0; i<4; i++)
			{
				obj.noIO[i]	= this.noIO[i];
			}
			obj.ObjType		= this.ObjType;
			obj.Description = this.Description;
			foreach (IOPin i in this.I_list)
			{
				IOPin io		= i.CopyInstance(obj);
				obj.I_list.Add(io);
			}
			foreach(IOPin i in this.O_list)
			{
				IOPin io		= i.CopyInstance(obj);
				obj.O_list.Add(io);
			}
			obj.ParentMacro	= this.ParentMacro;
			obj.RealLocation= new Point(this.RealLocation.X, this.RealLocation.Y);
			
		}
		/// <summary>
		/// With zero Width and Height, a base Object's ClientRectangle is an empty rectangle at
		/// RealLocation.
		/// </summary>
		public virtual int Width
		{
			get
			{
				return 0;
			}
		}
		public virtual int Height
		{
			get
			{
				return 0;
			}
		}

		public virtual Rectangle ClientRectangle
		{
			get 
			{
				return new Rectangle(this.RealLocation.X, this.RealLocation.Y, this.Width, this.Height);
			}
		}

		/// <summary>
		/// Draws nothing here; concrete element types draw themselves.
		/// </summary>
		public virtual void Paint(Graphics g) {
		}

		/// <summary>
		/// Only the Delete key acts, and it asks the parent macro to perform the deletion.
		/// </summary>
		void panel_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == System.Windows.Forms.Keys.Delete) {
				// Delete selected object

				this.ParentMacro.Delete();
			}
		}

		/// <summary>
		/// Toggling means two calls restore the original layout; each pin mirrors first so that
		/// every attached link recomputes its route from the new pin position.
		/// </summary>
		public virtual void Mirror() {
			this.isMirrored = !isMirrored;
			foreach(IOPin i in this.I_list) {
				i.Mirror();
				foreach(Link l in i.ConnectionList) {
					l.Update();
				}
			}
			foreach(IOPin i in this.O_list) {
				i.Mirror();
				foreach(Link l in i.ConnectionList) {
					l.Update();
				}
			}
		}

		public virtual void SelectOn() {
			this.isSelected = true;
		}
		public virtual void SelectOff() {
			this.isSelected = false;
		}

		/// <summary>
		/// Clears the mark on every input and output pin.
		/// </summary>
		public virtual void UnmarkAll() {
			foreach(IOPin i in this.I_list) {
				i.Unmark();
			}
			foreach(IOPin i in this.O_list) {
				i.Unmark();
			}
		}

		/// <summary>
		/// Releases only the pin names from the shared name registry; the object's own Name stays
		/// registered.
		/// </summary>
		public virtual void Remove() {
			foreach(IOPin i in this.I_list) {
				Common.RemoveName(i.Name);
			}
			foreach(IOPin i in this.O_list) {
				Common.RemoveName(i.Name);
			}
		}

		/// <summary>
		/// The old name is released before the new one is registered, then the panel is repainted;
		/// ParentMacro and its mainForm must be set.
		/// </summary>
		public void Rename(string new_name) {
			Common.RemoveName(this.Name);
			Common.AddName(new_name);
			this.Name = new_name;
		
			ParentMacro.mainForm.panelMain.Invalidate();
		}
		/// <summary>
		/// Both pins must be in the same list, which is taken as O_list if it holds iopin1 and
		/// otherwise I_list.
		/// </summary>
		public void SwapIO(IOPin iopin1, IOPin iopin2) {

			ArrayList list = this.I_list;
			if (this.O_list.Contains(iopin1))
				list = this.O_list;

			// Uses the old Nr values as positions. Swapping A (Nr 0) and C (Nr 2) in [A,B,C]:
			// removing A gives [B,C], inserting at 2 gives [B,C,A], removing C gives [B,A], and
			// inserting at 0 gives [C,B,A].
			list.Remove(iopin1);
			list.Insert(iopin2.Nr, iopin1);

			list.Remove(iopin2);
			list.Insert(iopin1.Nr, iopin2);

			// The Nr values are exchanged only after both moves, because the inserts above read
			// them.
			int t = iopin1.Nr;
			iopin1.Nr = iopin2.Nr;
			iopin2.Nr = t;
			
			// For And and Or objects the short labels move back, so each label stays with its
			// position rather than its pin.
			if (this.ObjType == ObjectType.And || this.ObjType == ObjectType.Or) {
				string sh = iopin1.ShortDescr;
				iopin1.ShortDescr = iopin2.ShortDescr;
				iopin2.ShortDescr = sh;
			}

			// Links on both pins are redrawn to their new positions.
			foreach(Link l in iopin1.ConnectionList) {
				l.Update();
			}
			
			foreach(Link l in iopin2.ConnectionList) {
				l.Update();
			}
                
			
		}

		/// <summary>
		/// Rebuilds sobj's pin lists on each call, in list order so Nr order survives. sobj must be
		/// non-null, and the parent link uses the owning macro's smac.
		/// </summary>
		public virtual void Serialize()
		{
			sobj.Mem		= this.Mem;
			sobj.I_list		= new ArrayList();
			sobj.O_list		= new ArrayList();
			sobj.Parent		= null;
			sobj.isMirrored = this.isMirrored;
			sobj.ObjType	= this.ObjType;
			if (this.ParentMacro == null)
			{
				sobj.ParentMacro = null;
			}
			else
			{
				sobj.ParentMacro = this.ParentMacro.smac;
			}
            
			sobj.RealLocation = this.RealLocation;
			sobj.Name	= this.Name;
			sobj.Description = this.Description;
			sobj.noIO	= new int[4];
			for (int i=0; i<4; i++)
			{
				sobj.noIO[i] = this.noIO[i];
			}
			foreach (IOPin iopin in this.I_list)
			{
				sobj.I_list.Add(iopin.SerializeIOPin());
			}
			foreach (IOPin iopin in this.O_list)
			{
				sobj.O_list.Add(iopin.SerializeIOPin());
			}
		}

		/// <summary>
		/// Adopts so itself as sobj rather than a copy. A null pin list gives an empty list, and
		/// so.noIO needs at least four entries.
		/// </summary>
		public virtual void Deserialize(SerializedObject so, Macro pm, bool create)
		{
			this.sobj			= so;
			this.Mem			= sobj.Mem;
			this.ObjType		= sobj.ObjType;
			this.ParentMacro	= pm;
			this.RealLocation	= sobj.RealLocation;
			this.isMirrored		= sobj.isMirrored;
			this.I_list			= new ArrayList();
			if (sobj.I_list != null)
			{
				foreach(SerializedIOPin sio in sobj.I_list)
				{
					// A record whose Parent is already set reuses that pin; otherwise the new pin
					// is stored in sio.Parent before it is filled, so later visits to the same
					// record return this pin.
					if (sio.Parent == null)
					{
						IOPin io = new IOPin();
						sio.Parent = io;
						io.DeserializeIOPin(sio, this, create);
					}
					I_list.Add(sio.Parent);
				}
			}
			this.O_list     = new ArrayList();
			if (sobj.O_list != null)  
				foreach(SerializedIOPin sio in sobj.O_list)
				{
					if (sio.Parent == null)
					{
						IOPin io = new IOPin();
						sio.Parent = io;
						io.DeserializeIOPin(sio, this, create);
					}
					O_list.Add(sio.Parent);
				}
			this.Name			= sobj.Name;
			this.Description	= sobj.Description;
			for (int i=0; i<4; i++)
			{
				this.noIO[i]	= sobj.noIO[i];
			}
		}
	}
	#endregion THE Object CLASS

	#region THE Project CLASS
	/// <summary>
	/// Top-level macro of a diagram, bound to one device whose limits and IO layout come from the
	/// device description.
	/// </summary>
	public class Project : Macro
	{
		/// <summary>
		/// DeviceName and the five numbers that follow are copied from the device row; TrendLog is
		/// the cap enforced by IncTrendLogs.
		/// </summary>
		public String DeviceName;
		public int Communication;
		public int Calendar;
		public int Hmi;
		public int TrendLog;
		public int Vars;
		/// <summary>
		/// The user library paths match the last entries of Libraries, so with d = Libraries.Count
		/// - LibrariesPaths.Count, library index i pairs with path i - d. For example, 5 libraries
		/// and 2 paths give d = 3, and library 4 uses path 1.
		/// </summary>
		public ArrayList Libraries;
		public ArrayList LibrariesPaths;
                                                            
		/// <summary>
		/// Set by AddAllObjects and AddAllObjectsNewProj to the number of files loaded from the
		/// libs folder; GetLibraryPath subtracts it.
		/// </summary>
		private int defLibsCount = 0;

		/// <summary>
		/// Static, so it is shared by all Project instances; set by the device-row constructor.
		/// </summary>
		public static string ProjectFolder;

		public ArrayList[] scaleIO;
		/// <summary>
		/// Recounted from variables in Deserialize and changed by IncTrendLogs and DecTrendLogs.
		/// </summary>
		public int trendLogCount=0;
		
        // for serialization
		public SerializedProject sproj;

		/// <summary>
		/// sproj stays null until Deserialize(SerializedProject, Macro) assigns it.
		/// </summary>
		public Project(MainForm f) : base(f)
		{
			this.mainForm.Closing += new CancelEventHandler	(this.mainForm.MainForm_Closing);
			this.ObjType = ObjectType.Project;
			Libraries = new ArrayList();
			LibrariesPaths = new ArrayList();
            trendLogCount=0;
		}

        /// <summary>
        /// Creates the project folder, then one pin for each IO row of the device; CreateDirectory
        /// does nothing if the folder already exists.
        /// </summary>
        public Project(string pname_, string descr_, string path_, PrivoMex.XML.Devices.deviceRow dr, MainForm f)
			: base(pname_, descr_, null, f)
		{
            sproj		= new SerializedProject();
			this.mainForm.Closing += new CancelEventHandler	(this.mainForm.MainForm_Closing);
			
			ProjectFolder = path_;
			
			Directory.CreateDirectory(ProjectFolder);
			
			this.ObjType		= ObjectType.Project;
			Libraries = new ArrayList();
			LibrariesPaths = new ArrayList();
            DeviceName = dr.name;
            // For example, a device mem of 64 gives Mem 512.
            Mem = dr.mem * 8;
            Communication = dr.communication;
            Calendar = dr.calendar;
			Hmi = dr.hmi;
			TrendLog = dr.trendlog;
			Vars = dr.vars;

            trendLogCount=0;

            // The row's type string is matched against the first four IOConst.IOTypes, and its
            // position becomes the IOType; an unmatched string falls back to type 0.
            foreach (PrivoMex.XML.Devices.IORow io in dr.GetIORows())
			{
				string t = io.type;
				int i = 0;
				for (int j = 0; j < 4; j++)
				{
					if (IOConst.IOTypes[j] == t)
					{
						i = j;
						break;
					}
				}
				IOPin iop = AddIO((IOType)i, io.shortDescription, io.description, false);
				float s = 1.0F;
				float tr = 0.0F;
				// Commas become dots before parsing with en-US, so "0,5" and "0.5" both give 0.5.
				// If scale parses but translate fails, scale keeps its value and translate stays
				// 0.
				try
				{
					s = float.Parse(io.scale.Replace(',', '.'), new CultureInfo("en-US"));
					tr= float.Parse(io.translate.Replace(',', '.'), new CultureInfo("en-US"));
				}
				catch (Exception)
				{
				}
				iop.scaleIO = s;
				iop.translateIO = tr;
				iop.SetName(io.name);
			}
			// For example, a pin height of 10 with 3 inputs and 5 outputs gives (10 + 20) * 5 + 60
			// = 210.
			this.ExpandedRealHeight = (Configuration.SizeOfExpandedPin.Y + 20) * Math.Max(I_list.Count, O_list.Count) + 60;

		}   
	   
		/// <summary>
		/// Unhooks the form-closing handler added by the constructors; a new delegate for the same
		/// target and method removes the original.
		/// </summary>
		public void Dispose() 
		{
			this.mainForm.Closing -= new System.ComponentModel.CancelEventHandler	(this.mainForm.MainForm_Closing);
		}
		   
	    // convert project to macro
		public ObjectsLibrary.MacroRow Convert2Macro(ObjectsLibrary objLib, int id_)
		{

			// The project takes id_ as its own Id. When it has no Variable objects, null is
			// returned and the new row is never added to the table.
			ObjectsLibrary.MacroRow mr = objLib.Macro.NewMacroRow();
			this.Id = id_;
			mr.id = id_;
			// The first character is kept and the rest lowercased, so "PUMP CTRL" gives label
			// "Pump ctrl" and name "PUMP_CTRL"; an empty Name throws here.
			mr.label = Name.Substring(0,1) + Name.Substring(1).ToLower();
			mr.name = Name.Replace(' ', '_');
			mr.description = this.Description;
			// The width excludes one expanded-pin width on each side.
			mr.width = ExpandedRealWidth - Configuration.SizeOfExpandedPin.X * 2;
			mr.height = ExpandedRealHeight;

			ArrayList vars = new ArrayList();
			foreach(Object t in Objects) {
				if (t.ObjType == ObjectType.Variable)
					vars.Add(t);
			}
			
			if (vars.Count == 0)
				return null;
			
			// Orders variables by Index, taking the first variable with each index from 0 to
			// count-1. Indexes {2,0,1} give order 0,1,2, while {0,5} keeps only the variable with
			// index 0.
			ArrayList vars2 = new ArrayList();
			for (int i = 0; i < vars.Count; i++) {
				foreach(Variable v in vars) {
					if (v.Index == i) {
						vars2.Add(v);
						break;
					}
				}


			}
			vars = vars2;

			// Source code is generated from the variables in index order.
			mr.source = Compiler.ParseProject(mr.name, vars, this);

			// Each pin left unconnected becomes an IO row of the macro. Digital variables are
			// checked for every register, using types 0 (input) and 2 (output). Other variables
			// are checked only for their first register, using types 1 and 3.
			foreach(Variable v in vars) {
				if (v.SType == SubType.Digital) {
					foreach(VarValue var in v.Regs) {
						if (((IOPin)var.I_list[0]).ConnectionList.Count == 0) {
							ObjectsLibrary.MIORow mior = objLib.MIO.NewMIORow();
							mior.SetParentRow(mr, objLib.Macro.ChildRelations["Macro_MIO"]);
							objLib.MIO.AddMIORow(mior);
							mior.type = IOConst.IOTypes[0];
							// The register position is appended, so register 1 of variable "Lamp"
							// gives "Lamp1".
							mior.shortDescription = v.Name + v.Regs.IndexOf(var).ToString();
							mior.description = v.Description;
						}
						if (((IOPin)var.O_list[0]).ConnectionList.Count == 0) {
							ObjectsLibrary.MIORow mior = objLib.MIO.NewMIORow();
							mior.SetParentRow(mr, objLib.Macro.ChildRelations["Macro_MIO"]);
							objLib.MIO.AddMIORow(mior);
							mior.type = IOConst.IOTypes[2];
							mior.shortDescription = v.Name + v.Regs.IndexOf(var).ToString();
							mior.description = v.Description;
						}

					}

				} else {
					if (((IOPin)((VarValue)v.Regs[0]).I_list[0]).ConnectionList.Count == 0) {
						ObjectsLibrary.MIORow mior = objLib.MIO.NewMIORow();
						mior.SetParentRow(mr, objLib.Macro.ChildRelations["Macro_MIO"]);
						objLib.MIO.AddMIORow(mior);
						mior.type = IOConst.IOTypes[1];
						mior.shortDescription = v.Name;
						mior.description = v.Description;
					}
					if (((IOPin)((VarValue)v.Regs[0]).O_list[0]).ConnectionList.Count == 0) {
						ObjectsLibrary.MIORow mior = objLib.MIO.NewMIORow();
						mior.SetParentRow(mr, objLib.Macro.ChildRelations["Macro_MIO"]);
						objLib.MIO.AddMIORow(mior);
						mior.type = IOConst.IOTypes[3];
						mior.shortDescription = v.Name;
						mior.description = v.Description;
					}
				}
			}
			// The IO rows were attached to mr through the Macro_MIO relation before the macro row
			// itself is added.
			objLib.Macro.AddMacroRow(mr);
			return mr;
		
		}

		/// <summary>
		/// Adds five top-level nodes to the blocks tree: two plain variable nodes and control nodes
		/// for And, Or and Alarm.
		/// </summary>
		public void AddDefaultObjects()
		{
			mainForm.blocks_tree.Nodes.Add(new TreeNode("Digital Variable", 7, 7));
			mainForm.blocks_tree.Nodes.Add(new TreeNode("Analog Variable" , 8, 8));
			
			TreeNodeCtrl tn = new TreeNodeCtrl(null, ObjectType.And);
			mainForm.blocks_tree.Nodes.Add(tn);

			tn = new TreeNodeCtrl(null, ObjectType.Or);
			mainForm.blocks_tree.Nodes.Add(tn);
			
			tn = new TreeNodeCtrl(null, ObjectType.Alarm);
			mainForm.blocks_tree.Nodes.Add(tn);
		}
		   
		/// <summary>
		/// Each pass appends the Variable whose Index equals the current count, so the result is
		/// ordered 0, 1, 2 and so on. Every index below Common.CountRegisterIds() must belong to
		/// some Variable in Objects for the loop to finish.
		/// </summary>
		public ArrayList GetRegisters() {
			ArrayList vars = new ArrayList();
			while (vars.Count < Common.CountRegisterIds() ) 
				foreach(Object t in Objects) {
					if ((t.ObjType == ObjectType.Variable) && ((Variable)t).Index == vars.Count) {
						vars.Add(t);
						break;
					}
				}

			return vars;

		}
		
		/// <summary>
		/// ind is a Libraries index and is mapped to path ind - d; with d = 3, ind 4 writes to path
		/// 1.
		/// </summary>
		public void SaveLibrary(int ind) 
		{
		    ((ObjectsLibrary)this.Libraries[ind]).WriteXml((string)(this.LibrariesPaths[ind - this.Libraries.Count + this.LibrariesPaths.Count]));
		}

		
		/// <summary>
		/// On a read failure it shows an error box and returns null without adding anything. On
		/// success only Libraries grows, and AddLibraryPath adds a path separately.
		/// </summary>
		public ObjectsLibrary AddLibrary(string FileName){
	      

			ObjectsLibrary lib = new ObjectsLibrary();

			try {
				lib.ReadXml(FileName);

			} catch (Exception e1) {
				MessageBox.Show(mainForm, e1.Message+ "\n\rCan't found library " + FileName , "Error", 
								MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
                                                                                       
			Libraries.Add(lib);
			
			return lib;

		}
		
		// for adding user library
		public void AddLibraryPath(string FileName){
			LibrariesPaths.Add(FileName);

		}
		
		/// <summary>
		/// Subtracts defLibsCount and 5 from id; with defLibsCount 3, id 9 gives path 1.
		/// </summary>
		public string GetLibraryPath(int id){
			
			return (string)LibrariesPaths[id-defLibsCount - 5];
		}

		/// <summary>
		/// Both lists grow together, so d is unchanged and the new last library maps to the new
		/// last path; the file is written at once.
		/// </summary>
		public ObjectsLibrary AddEmptyLibrary(string FileName){

			ObjectsLibrary lib = new ObjectsLibrary();
			Libraries.Add(lib);
			LibrariesPaths.Add(FileName);
			SaveLibrary(Libraries.Count - 1);
			
			return lib;
			
		}

		/// <summary>
		/// Here ind is a path index, mapped to library ind + d, so with d = 3 and ind 0 the macro
		/// goes into Libraries[3]. The library is saved only when a row was made; otherwise the
		/// reserved id is released.
		/// </summary>
		public DataRow AddToLibrary(Macro m, int ind) 
		{
			int id;
			id = Common.NextObjectsId(100000);

			ObjectsLibrary.MacroRow mr = null;
			
			try {
				mr = m.Convert2Macro((ObjectsLibrary)Libraries[ind + Libraries.Count - LibrariesPaths.Count], id, this);
			} catch (Exception e1) {
				throw (e1);	
			}		
			if (mr != null) 
				SaveLibrary(ind + Libraries.Count - LibrariesPaths.Count);
			else 
				Common.RemoveObjectsId(id);

			return mr;
		}

		/// <summary>
		/// Same flow for a whole project; the id is released when the project has no variables and
		/// Convert2Macro returns null.
		/// </summary>
		public DataRow AddMacroFromPojectToLibrary(Project p, int ind) 
		{
			int id;
			id = Common.NextObjectsId(10000);
			ObjectsLibrary.MacroRow mr = p.Convert2Macro((ObjectsLibrary)Libraries[ind + Libraries.Count - LibrariesPaths.Count], id);
			if (mr != null)
				SaveLibrary(ind + Libraries.Count - LibrariesPaths.Count);
			else 
				Common.RemoveObjectsId(id);
			return mr;
		}
		/// <summary>
		/// Keeps the folder up to the last backslash and replaces the file name, so "dir\old.xml"
		/// becomes "dir\new.xml".
		/// </summary>
		public void SetLabel(int ind, string newname) 
		{
			int d = Libraries.Count - LibrariesPaths.Count;

			string oldpath = (string)LibrariesPaths[ind-d];
			
			string newpath = oldpath.Substring(0, oldpath.LastIndexOf("\\") + 1) + newname;
			LibrariesPaths[ind - d] = newpath;
			// The stored path is updated before the move, so if the move throws, the list already
			// holds the new path.
			System.IO.File.Move(oldpath, newpath);
		}
		/// <summary>
		/// d is taken before removal so that ind - d points at the matching path; ind must be a
		/// user library index (ind &gt;= d).
		/// </summary>
		public void DeleteLibrary(int ind) 
		{
			int d = Libraries.Count - LibrariesPaths.Count;

			Libraries.RemoveAt(ind);
			LibrariesPaths.RemoveAt(ind-d);
		}

		/// <summary>
		/// Marks the row deleted, then rewrites library p_ind so the file reflects the deletion.
		/// </summary>
		public void DeleteLibraryItem(DataRow dr, int p_ind, ObjectType t) 
		{
			dr.Delete();
			SaveLibrary(p_ind);
		}
		/// <summary>
		/// Returns null when no library has a row with this id.
		/// </summary>
		public string GetLabel(int id) 
		{
			DataRow dr = findRow(id);
			if (dr != null) 
			{
				if (dr["label"] == null) return null;
				return dr["label"].ToString();
			}
			return null;
		}

		public string GetSourceCode(int id) 
		{
			DataRow dr = findRow(id);
			if (dr != null) 
			{
				if (dr["source"] == null) return null;
				return dr["source"].ToString();
			}
			return null;
		}
		/// <summary>
		/// Writes only when the row lives in a library with a path (index &gt;= d); rows in default
		/// libraries are left unchanged.
		/// </summary>
		public void SetSourceCode(int id, String source) 
		{
			DataRow dr = findRow(id);
			if (dr != null) 
			{
				int ind = findLibraryNo(id);
				if (ind >= (Libraries.Count - LibrariesPaths.Count)) 
				{
					dr["source"] = source;
					SaveLibrary(ind);
				}
			}
		}


		
		/// <summary>
		/// Searches libraries in order, checking Basic rows before Macro rows in each; the first
		/// match wins, so a duplicate id resolves to the earliest library.
		/// </summary>
		private DataRow findRow(int id) 
		{
			DataRow res = null;
			foreach(ObjectsLibrary ol in Libraries) 
			{
				foreach(ObjectsLibrary.BasicRow dr in ol.Basic.Rows)
					if (dr.id == id) 
					{
						res = dr;
						break;
					}
				if (res != null) break;
				foreach(ObjectsLibrary.MacroRow mr in ol.Macro.Rows) 
					if (mr.id == id) 
					{
						res = mr;
						break;
					}
				if (res != null) break;
			}

			return res;

		} 

		/// <summary>
		/// Uses the same search order as findRow and returns -1 when the id is absent.
		/// </summary>
		private int findLibraryNo(int id) 
		{
			int res = -1;
			foreach(ObjectsLibrary ol in Libraries) 
			{
				foreach(object b in ol.Basic.Rows)
					if (((ObjectsLibrary.BasicRow)b).id == id) 
					{
						res = Libraries.IndexOf(ol);
						break;
					}
				if (res != -1) break;
				foreach(object m in ol.Macro.Rows) 
					if (((ObjectsLibrary.MacroRow)m).id == id) {
						res = Libraries.IndexOf(ol);
						break;
					}
				if (res != -1) break;
			}
			return res;
		}
		/// <summary>
		/// Writes three lines: the device name, the project name and the description; an existing
		/// file is overwritten.
		/// </summary>
		public void WriteInfo(string filename) {
			StreamWriter sw = new StreamWriter(filename);
			sw.WriteLine(this.DeviceName);
			sw.WriteLine(this.Name);
			sw.WriteLine(this.Description);
			sw.Close();
		}
		/// <summary>
		/// Names the pin and pushes the name downstream along links. Output pins pass it to every
		/// linked target. Input pins pass it on only when their owner is a Device, Macro or
		/// Project, whose inputs feed inner pins.
		/// </summary>
		private void setupIOPinNameRec(IOPin io, string name)
		{
			io.Name = name;
			if (io.IOType == IOType.AO || io.IOType == IOType.DO)
			{
				foreach(Link l in io.ConnectionList)
				{
					if (l.to != io)
						this.setupIOPinNameRec(l.to, name);
				}
			} 
			else if (io.IOType == IOType.AI || io.IOType == IOType.DI)
			{
				if (io.ParentObject.ObjType == ObjectType.Device ||
					io.ParentObject.ObjType == ObjectType.Macro ||
					io.ParentObject.ObjType == ObjectType.Project)
				{
					foreach(Link l in io.ConnectionList)
					{
						if (l.to != io)
							this.setupIOPinNameRec(l.to, name);
					}
				}
			}
		}

		/// <summary>
		/// Walks upstream to the pin that drives the net, then renames everything reachable
		/// downstream from it, so every pin on the net shares the new name.
		/// </summary>
		public void ChangeIOPinName(IOPin io, string old_n, string new_n)
		{
			Common.RemoveName(old_n);
			Common.AddName(new_n);
			IOPin io_b = io;
			bool cont;
			// The walk stops at an output of an ordinary object, at a Project input, or at a pin
			// with no incoming link. Otherwise it follows the link whose target is the current pin
			// back to that link's source.
			do {
				cont = false;
				if (((io_b.IOType == IOType.AO || io_b.IOType == IOType.DO) && 
					(io_b.ParentObject.ObjType != ObjectType.Device && io_b.ParentObject.ObjType != ObjectType.Macro && io_b.ParentObject.ObjType != ObjectType.Project))
                    || ((io_b.IOType == IOType.AI || io_b.IOType == IOType.DI) && 
					io_b.ParentObject.ObjType == ObjectType.Project))
				{
					break;
				} 
				else if (io_b.IOType == IOType.AI || io_b.IOType == IOType.DI) 
				{
					foreach(Link l in io_b.ConnectionList) {
						if (l.to == io_b) {
							io_b = l.from;
							cont = true;
							break;
						}
					}
				} 
				else if (io_b.IOType == IOType.AO || io_b.IOType == IOType.DO) 
				{
					foreach(Link l in io_b.ConnectionList) {
						if (l.to == io_b) {
							io_b = l.from;
							cont = true;
							break;
						}
					}

				}
			} while (cont);
			this.setupIOPinNameRec(io_b, new_n);

			this.mainForm.panelMain.Invalidate();

		}

		/// <summary>
		/// After the base serialization, sproj wraps smac with the device fields; LibrariesPaths is
		/// shared with sproj by reference. sproj must already be set.
		/// </summary>
		public override void Serialize()
		{
			base.Serialize();
			this.sproj.smac			= this.smac;
			this.sproj.Parent		= null;
			this.sproj.ObjType		= this.smac.ObjType;
			this.sproj.Mem			= this.Mem;
			this.sproj.deviceName	= this.DeviceName;
			this.sproj.modbus		= this.Communication;
			this.sproj.calendar		= this.Calendar;
			// Hmi, TrendLog and Vars are not stored; Deserialize recovers them from the device
			// file by name.
			this.sproj.LibrariesPaths=this.LibrariesPaths;
		}
		
		/// <summary>
		/// sproj.Parent is pointed back at this project before the macro contents are rebuilt from
		/// sproj.smac.
		/// </summary>
		public void Deserialize(SerializedProject sp, Macro pm)
		{
			this.sproj				= sp;
			this.sproj.Parent		= this;
			this.Mem				= sproj.Mem;
			this.DeviceName			= sproj.deviceName;
            PrivoMex.XML.Devices dv = new PrivoMex.XML.Devices();
			dv.ReadXml(Configuration.Path + "devices\\Devices.xml");
            foreach (PrivoMex.XML.Devices.deviceRow dr in dv.device)
			{
				// The first device with a matching name supplies the limits, and the stored
				// Calendar and Communication are not read back; if no device matches, the current
				// values stay.
				if (dr.name == this.DeviceName)
				{
					Hmi = dr.hmi;
					TrendLog = dr.trendlog;
					Vars = dr.vars;
					Calendar = dr.calendar;
					Communication = dr.communication;
					break;
				}
			}
			this.Deserialize(sproj.smac, pm, true);

            // Counted after the objects are rebuilt, so it reflects the loaded variables.
            trendLogCount=0;
            foreach (Object t in Objects)
            {
                
                if(t.ObjType==ObjectType.Variable)
                    if(((Variable)t).isTrendLog)
                        trendLogCount++;
            }
		}
		
		/// <summary>
		/// Loads every .xml file in libs as a default library, counted in defLibsCount, then the
		/// user libraries listed in sproj, which must be set.
		/// </summary>
		public void AddAllObjects()
		{
			AddDefaultObjects();
			DirectoryInfo ofi = new DirectoryInfo(Configuration.Path + @"libs");
			defLibsCount = 0;
			foreach (FileInfo f in ofi.GetFiles("*.xml"))
			{
				mainForm.AddToBlocksTree(Configuration.Path + @"libs\" + f.Name, true);
				defLibsCount++;
			}
			foreach (String u in sproj.LibrariesPaths)
			{
				mainForm.AddToBlocksTree(u, false);
			}
		}

		/// <summary>
		/// Loads every file in libs, whatever its extension, and no user libraries.
		/// </summary>
		public void AddAllObjectsNewProj()
		{
			AddDefaultObjects();
			DirectoryInfo ofi = new DirectoryInfo(Configuration.Path + @"libs");
			defLibsCount = 0;
			foreach (FileInfo f in ofi.GetFiles("*.*"))
			{
				mainForm.AddToBlocksTree(Configuration.Path + @"libs\" + f.Name, true);
				defLibsCount++;
			}
		}

		/// <summary>
		/// Refuses at the cap: with TrendLog 4 and 4 already in use it returns false and leaves the
		/// count unchanged.
		/// </summary>
		public bool IncTrendLogs()
		{
			if (this.trendLogCount >= TrendLog)
				return false;
			trendLogCount++;
			return true;
		}


		/// <summary>
		/// Never lets the count drop below zero.
		/// </summary>
		public void DecTrendLogs()
		{
			if (trendLogCount > 0)
				trendLogCount--;

		}

	}
	#endregion THE Project CLASS
}
