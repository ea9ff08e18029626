using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Data;

namespace PrivoMex
{
	/// <summary>
	/// Implementation of Copy/Paste
	/// </summary>
	public class Clipboard
	{
		// main form
		private MainForm mainForm;
		
		// objects list to paste
		private ArrayList objectsList;
		// connections list to paste
		private ArrayList connectionsList;
		// old names/new names for io
		private ArrayList ioOldNamesList;
		private ArrayList ioNewNamesList;
	
		// ctor
		public Clipboard(MainForm mf)
		{
			mainForm = mf;

			// create objects list
			this.objectsList = new ArrayList();
			// create connections list
			this.connectionsList = new ArrayList();
		}
		public void Copy(ArrayList objList)
		{
			// empty objects list
			objectsList.Clear();
			// empty connections list
			connectionsList.Clear();

			this.copy(objList, ref objectsList, ref connectionsList);
		}
		// copy
		private void copy(ArrayList objList, ref ArrayList newObjList, ref ArrayList newConList)
		{
			ArrayList vars = new ArrayList();
			ArrayList objs = new ArrayList();
			foreach(Object o in objList)
			{
				if(o.ObjType != ObjectType.Registers)
					vars.Add(o);
				else
					objs.Add(o);
			}

			// Registers are appended after all other objects in ascending Index order. Each pass
			// picks the smallest Index above the previous pick, so registers sharing an Index keep
			// only one, and an Index of 10000 or more is never picked and stops the loop.
			int n = objs.Count;
			int idx = -1;
			while(n > 0)
			{
				// sort vars
				int low_idx = 10000;
				Variable v = null;
				foreach(Variable o in objs)
				{
					if(o.Index > idx && o.Index < low_idx)
					{
						v = o;
						low_idx = o.Index;
					}
				}
				if(v != null)
				{
					vars.Add(v);
					idx = low_idx;
					n--;
				}
				else
					n = 0;
			}
			// Both lists built below follow this order, and copyConRec maps each original to its
			// copy by position, so objList and newObjList must stay aligned one to one.
			objList = vars;



			// add objects
			foreach(Object o in objList)
			{
				// insert object
				switch(o.ObjType)
				{
						// Basic/subclasses
					case ObjectType.Basic:
					{
						Object b = new Basic();
						o.CopyInstance(ref b);
						newObjList.Add(b);
						break;
					}

					case ObjectType.And:
					case ObjectType.Or:
					{
						Object s = new Sizable();
						o.CopyInstance(ref s);
						newObjList.Add(s);
						break;
					}

						// Macro/Device
					case ObjectType.Macro:
					case ObjectType.Device:
					{
						Object mm = new Macro(mainForm);
						o.CopyInstance(ref mm);
						newObjList.Add(mm);
						break;
					}

						// Variable
					case ObjectType.Registers:
					{
						Object v = new Variable();
						o.CopyInstance(ref v);
						newObjList.Add(v);
						break;
					}

						// Alarm
					case ObjectType.Alarm:
					{
						Object a = new Alarm();
						o.CopyInstance(ref a);
						newObjList.Add(a);
						break;
					}
				}

				((Object)newObjList[newObjList.Count-1]).Colorize();
			}

			// find connection for io
			foreach(Object o in objList)
			{
				// variable object
				if(o.ObjType == ObjectType.Registers)
				{
					foreach(VarValue vv in ((Variable)o).Regs)
					{
						foreach(ArrayList ioList in new ArrayList[]{vv.I_list, vv.O_list})
						{
							foreach(IOPin pin in ioList)
							{
								foreach(Link l in pin.ConnectionList)
								{
									if(!newConList.Contains(l))
										newConList.Add(l);
								}
							}
						}
					}
					continue;
				}

				// other object
				foreach(ArrayList ioList in new ArrayList[]{o.I_list, o.O_list})
				{
					foreach(IOPin pin in ioList)
					{
						foreach(Link l in pin.ConnectionList)
						{
							// inside macro in/out connection
							if(o.ObjType == ObjectType.Macro || o.ObjType == ObjectType.Device)
							{
								Macro m = (Macro)o;
								// Links stored in the macro's own ConnectionsList are copied by
								// the recursive pass, not at this level.
								if(m.ConnectionsList.Contains(l)) continue;
							}

							// generic connection
							if(!newConList.Contains(l))
								newConList.Add(l);
						}
					}
				}
			}

			// copy connections list
			newConList = this.copyConRec(null, objList, null, newObjList, newConList);
		}

		// copy connection list
		private ArrayList copyConRec(Macro orgMacro, ArrayList orgObjList, Macro macro, ArrayList objList, ArrayList conList)
		{
			ArrayList conns = new ArrayList();

			// copy connections
			foreach(Link l in conList)
			{
				// get real from and to
				Object fromO = l.from.ParentObject;
				Object toO = l.to.ParentObject;

				// get index of original objects
				int fromOIdx = orgObjList.IndexOf(fromO);
				int toOIdx = orgObjList.IndexOf(toO);

				// get new objects
				IOPin from, to;
				// connection from register
				if(fromOIdx < 0)
				{
					// A link end on a single register is mapped through its parent Variable and
					// the register's position in Regs; the link is dropped if that Variable was
					// not copied.
					if(fromO.ObjType == ObjectType.Register)
					{
						// get parent variable
						Variable var = ((VarValue)fromO).ParentReg;
						// check if original list contains variable
						if(!orgObjList.Contains(var))
							continue;

						// index of original variable
						fromOIdx = orgObjList.IndexOf(var);

						// get pin from
						VarValue vv = (VarValue)((Variable)objList[fromOIdx]).Regs[var.Regs.IndexOf(fromO)];
						from = (IOPin)vv.O_list[0];
					}
					else
					{
						// continue if it is not in/out connection of a sub-macro
						if(orgMacro == null)
							continue;

						// get from from macro
						from = (IOPin)macro.I_list[orgMacro.I_list.IndexOf(l.from)];
					}
				}
				else
				{
					from = (IOPin)((Object)objList[fromOIdx]).O_list[fromO.O_list.IndexOf(l.from)];
				}

				// connection from register
				if(toOIdx < 0)
				{
					if(toO != null && toO.ObjType == ObjectType.Register)
					{
						// get parent variable
						Variable var = ((VarValue)toO).ParentReg;
						// check if original list contains variable
						if(!orgObjList.Contains(var))
							continue;

						// index of original variable
						toOIdx = orgObjList.IndexOf(var);

						// get pin to
						VarValue vv = (VarValue)((Variable)objList[toOIdx]).Regs[var.Regs.IndexOf(toO)];
						to = (IOPin)vv.I_list[0];
					}
					// in/out connection of sub macro
					else
					{
						// continue if it is not in/out connection of a sub-macro
						if(orgMacro == null)
							continue;

						// get to from macro
						to = (IOPin)macro.O_list[orgMacro.O_list.IndexOf(l.to)];
					}
				}
				else
				{
					to = (IOPin)((Object)objList[toOIdx]).I_list[toO.I_list.IndexOf(l.to)];
				}

				// new priority (only if is not from Device/Macro)
				int priority = -1;
				// Top-level links get priority -1 here; Paste assigns their real priority from the
				// target macro.
				if(orgMacro != null)
					priority = l.Priority;

				// copy connection
				Link ll = l.CopyInstance(from, to, priority);
				conns.Add(ll);

				if(macro != null)
					ll.ParentMacro = macro;
			}

			// if has macro are children, call method recursive
			foreach(Object o in objList)
			{
				if(o.ObjType == ObjectType.Device || o.ObjType == ObjectType.Macro)
				{
					Macro mm = (Macro)o;
					// Same position in both lists gives the original macro for each copy.
					Macro origMM = (Macro)orgObjList[objList.IndexOf(o)];
					mm.ConnectionsList = this.copyConRec(origMM, origMM.Objects, mm, mm.Objects, mm.ConnectionsList);
				}

				// reset parent
				if(macro != null)
					o.ParentMacro = macro;
			}

			return conns;
		}

		// paste selected objects and connections
		public ArrayList Paste(Macro parent)
		{
			// if clipboard not empty
			if(objectsList.Count > 0)
			{
				ArrayList newObjList = new ArrayList();
				ArrayList newConList = new ArrayList();
				// Each paste copies the clipboard again, so pasting twice gives independent
				// objects.
				this.copy(objectsList, ref newObjList, ref newConList);


				this.ioOldNamesList = new ArrayList();
				this.ioNewNamesList = new ArrayList();
				// give new names
				this.giveNamesRec(newObjList, newConList);

				// registers
				foreach(Object o in newObjList)
				{
					if(o.ObjType == ObjectType.Registers)
					{
						Variable vv = (Variable)o;
						// A clashing UID is replaced, otherwise the copied UID is registered as in
						// use.
						vv.Index = Common.NextRegisterId();

						// reset UID
						if(Common.ContainRegisterUId(vv.UID))
							vv.UID = Common.NextRegisterUId();
						else
							Common.AddRegisterUId(vv.UID);

						// reset Rank
						if(vv.isCalendarReg)
						{
							vv.Rank = Common.NextRegisterRank();
							// A rank of -1 means none was available, and the register then stops
							// being a calendar register.
							if(vv.Rank == -1)
								vv.isCalendarReg = false;
						}
					}
				}

				// new offset
				Point pos = parent.startSelectingPoint;
				// take scale into account
				pos.X = (int)(pos.X / parent.scale);
				// The selection point is in screen pixels; dividing by scale gives the unscaled
				// layout position.
				pos.Y = (int)(pos.Y / parent.scale);
				 
				// translate  objects & connections
				this.translate(pos, newObjList, newConList);
				
				// add objects
				bool regs = false;
				bool is_calendar = false;
				foreach(Object o in newObjList)
				{
					// check if has regs
					if(o.ObjType == ObjectType.Registers)
					{
						Variable vv = (Variable)o;
						// reset variables pointer
						foreach(VarValue vvv in vv.Regs) vvv.ParentMacro = parent;
						regs = true;

						if(vv.isCalendarReg)
							is_calendar = true;
					}
					o.ParentMacro = parent;
					parent.AddObject(o, false);
				}
				if(regs)
				{
					this.mainForm.CtrlUpdate(is_calendar);
					this.mainForm.BACnetUpdate();
				}

				// add connections
				foreach(Link l in newConList)
				{
					l.ParentMacro = parent;
					parent.ConnectionsList.Add(l);

					// set new priority
					l.Priority = parent.GetPriority(l.from, l.to);

					l.SetCursors();
					l.Colorize();

					// save undo
					this.mainForm.undo.Insert(parent, l);

					// refresh
					parent.panel.Invalidate();
				}

				// return the pasted objects
				return newObjList;
			}
			// With an empty clipboard this returns the empty clipboard list itself, not a new
			// list.
			return this.objectsList;
		}


		private void giveNamesRec(ArrayList objList, ArrayList conList)
		{
			// give names to objecs outside connections and registers in/out
			foreach(Object o in objList)
			{
				// object name
				if(o.ObjType == ObjectType.Device || o.ObjType == ObjectType.Registers)
				{
					if(Common.CheckName(o.Name))
					{
						o.Name = Common.NextName(o.Name);
						o.label.Text = o.Name;
					}
					else
						Common.AddName(o.Name);
				}

				// register list
				if(o.ObjType == ObjectType.Registers)
				{
					// for each register
					foreach(VarValue vv in ((Variable)o).Regs)
					{
						// I/O connection
						foreach(ArrayList ioList in new ArrayList[]{vv.I_list, vv.O_list})
						{
							foreach(IOPin pin in ioList)
							{
								// if pin has external connection, don't change name
								if(pin.IOType == IOType.DI || pin.IOType == IOType.AI)
								{
									// An input pin whose link was copied too keeps its name.
									// Otherwise its name is cleared and taken from the upstream
									// pin through macro pins.
									bool chgName = true;
									foreach(Link l in pin.ConnectionList)
									{
										if(conList.Contains(l))
										{
											chgName = false;
											break;
										}
									}
									if(chgName)
									{
										pin.SetName("");
										this.giveNameIORec(pin);
									}
								}

								// give name
								if(pin.Name != "")
								{
									// The same old name always maps to the same new name within
									// one paste, so pins that shared a name still share one
									// afterwards.
									if(this.ioOldNamesList.Contains(pin.Name))
										pin.SetName((string)this.ioNewNamesList[this.ioOldNamesList.IndexOf(pin.Name)]);
									else
									{
										this.ioOldNamesList.Add(pin.Name);
										// A new name is made from the pin type's base name, so the
										// copy does not reuse the original name.
										pin.SetName(Common.NextName(IOConst.IONames[(int)pin.IOType]));
										this.ioNewNamesList.Add(pin.Name);
									}
								}
							}
						}
					}
				}
				// other object
				else
				{
					// I/O connection
					foreach(ArrayList ioList in new ArrayList[]{o.I_list, o.O_list})
					{
						foreach(IOPin pin in ioList)
						{

							// if pin has external connection, don't change name
							if(pin.IOType == IOType.DI || pin.IOType == IOType.AI)
							{
								bool chgName = true;
								foreach(Link l in pin.ConnectionList)
								{
									if(conList.Contains(l))
									{
										chgName = false;
										break;
									}
								}
								if(chgName)
								{
									pin.SetName("");
									this.giveNameIORec(pin);
								}
							}

							// give name
							if(pin.Name != "")
							{
								if(this.ioOldNamesList.Contains(pin.Name))
									pin.SetName((string)this.ioNewNamesList[this.ioOldNamesList.IndexOf(pin.Name)]);
								else
								{
									this.ioOldNamesList.Add(pin.Name);
									pin.SetName(Common.NextName(IOConst.IONames[(int)pin.IOType]));
									this.ioNewNamesList.Add(pin.Name);
								}
							}
						}
					}
				}

				// if variable or macro
				if(o.ObjType == ObjectType.Device || o.ObjType == ObjectType.Macro)
				{
					// recursive objects on sub-macro
					Macro m = (Macro)o;
					// Nested objects share the same old-to-new name maps, so names stay consistent
					// at every level.
					this.giveNamesRec(m.Objects, m.ConnectionsList);
				}
			}
		}

		// give name to IO rec
		private void giveNameIORec(IOPin to)
		{
			// Passes the name and value on through every link leaving a macro pin, down through
			// nested macro pins.
			if(to.isMacroPin)
			{
				foreach(Link l in to.ConnectionList)
				{
					if(l.to != to)
					{
						l.to.SetName(l.from.Name);
						l.to.SetValue(l.from.GetValue());

						// rec
						this.giveNameIORec(l.to);
					}
				}
			}
		}

		// translate objects and connections to a pos
		private void translate(Point pos, ArrayList objList, ArrayList conList)
		{
			
			// Assumes objList is not empty; Paste only calls this when the clipboard holds
			// objects.
			Point p1 = ((Object)objList[0]).RealLocation;
			Point p2 = p1;

			foreach(Object o in objList)
			{
				Point p = o.RealLocation;
				if(p.X < p1.X) p1.X = p.X;
				if(p.Y < p1.Y) p1.Y = p.Y;
				if(p.X > p2.X) p2.X = p.X;
				if(p.Y > p2.Y) p2.Y = p.Y;
			}

			// find min mid-point
			Point p3 = new Point((p2.X-p1.X)/2, (p2.Y-p1.Y)/2);

			foreach(Object o in objList)
			{
				Point p = o.RealLocation;
				o.RealLocation = new Point( p.X-p1.X,  p.Y-p1.Y);
			}

			foreach(Link o in conList)
			{
				// Links are in scaled coordinates, so the shifts are multiplied by the first
				// object's scale.
				o.Translate((int)(-p1.X * ((Object)objList[0]).scale),  (int)(-p1.Y * ((Object)objList[0]).scale));
			}

			foreach(Object o in objList)
			{
				Point p = o.RealLocation;
				o.RealLocation = new Point( p.X+pos.X-p3.X, p.Y+pos.Y-p3.Y);
			}

			foreach(Link o in conList)
			{
				o.Translate((int)((pos.X-p3.X) * ((Object)objList[0]).scale),  (int)((pos.Y-p3.Y) * ((Object)objList[0]).scale));
			}

		}

	}
}
