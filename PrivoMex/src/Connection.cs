/*
 * Models one drawn link between two IOPins inside a Macro. On creation it orients the link so that
 * `from` is the source, copies the source's name and value downstream, registers itself in both
 * pins' ConnectionList, and routes a six-point orthogonal path. Paint renders that path with an
 * arrowhead. isSelect, IsSelected and Move let the user pick a segment and drag it, using
 * per-segment cursors that Update or SetCursors prepare. SerializeConnection and
 * DeserializeConnection move this state through a SerializedConnection, and an NUnit fixture
 * round-trips the configuration file.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;

namespace PrivoMex
{
	/// <summary>
	/// »нтерфейс каждой св€зи включает в себ€ вход и выход. 
	/// ¬се св€зи, информаци€ о которых необходима сохранить,
	/// записываютс€ в XML-файл.
	/// </summary>
	public class Connection
	{
		/// <summary>
		/// »сточник сигнала
		/// </summary>
		public IOPin from;
		/// <summary>
		/// ѕриемник сигнала
		/// </summary>
		public IOPin to;
		/// <summary>
		/// ¬ключен ли вывод св€зи
		/// </summary>
		private bool isSelected;
		/// <summary>
		/// Only stored here: drawn as a label when Configuration.ShowConnectionPriority is set, and
		/// copied into and out of the serialized form.
		/// </summary>
		private int priority;
		public Macro ParentMacro;
		/// <summary>
		/// “очки, в которых начинаютс€ линии св€зи
		/// </summary>
		private PointF[] LinesPoints;
        /// <summary>
        /// One cursor per draggable middle segment: cursors[k] belongs to segment k+1, which runs
        /// from LinesPoints[k+1] to LinesPoints[k+2], so the three entries cover segments 1 to 3.
        /// </summary>
        private Cursor[]  cursors;
		/// <summary>
		/// ‘ломастер св€зи
		/// </summary>
		private Pen crPen;
		/// <summary>
		/// Ѕрашь дл€ приоритета
		/// </summary>
		private Brush crBrush;
		/// <summary>
		/// Index of the segment found by the last IsSelected call, or -1 when nothing was hit; Move
		/// acts only when it is 1, 2 or 3.
		/// </summary>
		private int line_ind;
		private SerializedConnection scon;
		public bool NeedUpdate;
		/// <summary>
		/// Allocates only the point and cursor arrays; the pins, scon, names and pens are filled in
		/// afterwards by CopyInstance or DeserializeConnection.
		/// </summary>
		public Connection()
		{
			isSelected=false;
			line_ind=-1;
			LinesPoints=new PointF[6];
			cursors=new Cursor[3];
		}
		public Connection
			(
			IOPin f, IOPin t, 
			Macro p, 
			int prior, 
			float s
			)
		{
			scon=new SerializedConnection();
			from=f;
			to=t;
			isSelected=false;
			ParentMacro=p;
			line_ind=-1;
			// An input pin that is not expanded, or an output pin that is expanded, acts as a
			// receiver, so the ends are swapped to leave the signal source in `from`. Update
			// treats the expanded flag as a role flip in the same way.
			if (((from.IOType==IOType.DI || from.IOType==IOType.AI) && !from.isExpanded) || 
				((from.IOType==IOType.DO || from.IOType==IOType.AO) && from.isExpanded))
			{
				IOPin temp=from;
				from=to;
				to=temp;
			}
			// Must follow the swap, because the source's name is what gets copied onto the
			// destination.
			GiveNames();
			Priority=prior;
			LinesPoints=new PointF[6];
			cursors=new Cursor[3];
			// Update needs both pins in place; Colorize creates the pen and brush that Paint
			// requires.
			Update();
			Colorize();
		}

		/// <summary>
		/// Builds a link between other pins with the same priority and route. Each point is copied
		/// into the new array, so dragging one route leaves the other unchanged. GiveNames is not
		/// called, so no names are propagated.
		/// </summary>
		public Connection CopyInstance(IOPin f, IOPin t, int prior)
		{
			Connection c=new Connection();
			c.scon=new SerializedConnection();
			c.from=f;
			c.to=t;
			c.from.ConnectionList.Add(c);
			c.to.ConnectionList.Add(c);
			c.Priority=prior;
			for (int i=0; i<LinesPoints.Length; i++)
				c.LinesPoints[i]=new PointF(LinesPoints[i].X, LinesPoints[i].Y);
			return c;
		}

		/// <summary>
		/// ÷епочка переименовани€ распростран€етс€ по значению и имени
		/// в зависимости от выходов/выходов входов/выводов макроса
		/// к которым имеем доступ
		/// </summary>
		public void GiveNames()
		{
			// Decides whether an unnamed source may be given a new name. An expanded macro pin
			// qualifies only if at least one of its links is absent from its macro's
			// ConnectionsList; with no links at all it does not qualify.
			bool temp=true;
			if (from.isMacroPin && from.isExpanded)
			{
				temp=false;
				foreach (Connection c in from.ConnectionList)
					if (!(((Macro)(from.ParentObject)).ConnectionsList.Contains(c)))
						temp=true;
			}
			if (from.Name=="")
				if (temp)
					from.GiveName();
			// The destination's old name is released to Common before it takes the source's name
			// and value.
			if (to.Name!="")
				Common.RemoveName(to.Name);
			to.SetName(from.Name);
			to.SetValue(from.GetValue());
			// Both pins are registered only after this walk, so the walk sees the destination's
			// existing links and not this one.
			setNameRec(to);
			from.ConnectionList.Add(this);
			to.ConnectionList.Add(this);
		}

		/// <summary>
		/// Pushes a macro pin's name and value on to each link that leaves it, that is, each link
		/// where it is not the `to` end. The walk recurses through further pins and stops at pins
		/// that are not macro pins.
		/// </summary>
		private void setNameRec(IOPin to)
		{
			if (to.isMacroPin)
				foreach (Connection c in to.ConnectionList)
				{
					if (c.to!=to)
					{
						c.to.SetName(c.from.Name);
						c.to.SetValue(c.from.GetValue());
						setNameRec(c.to);
					}
				}
		}
		/// <summary>
		/// ќтрисовка самой св€зи
		/// </summary>
		/// <param name="g">’олст дл€ рисовани€</param>
		public void Paint(Graphics g)
		{
			// When Update collapsed point 4 onto point 5, the last visible segment is 3→4, and the
			// arrow direction is taken from that segment instead.
			bool useOneMorePoint=true;
			PointF end1, end2;
			if ((LinesPoints[4].X!=LinesPoints[5].X)||
				(LinesPoints[4].Y!=LinesPoints[5].Y))
			{
				end1=LinesPoints[4];
				end2=LinesPoints[5];
			}
			else
			{
				end1=LinesPoints[3];
				end2=LinesPoints[4];
				useOneMorePoint=false;
			}
			PointF p4h;
			p4h=new PointF(end2.X, end2.Y);
			// Arrowhead length is 6 plus the pen width; a 2-pixel pen gives size 8, a head 8 long
			// and 2*(8/2+1)=10 wide.
			int size=(int)(6+crPen.Width);
			if (end1.X<end2.X)
			{
				g.FillPolygon
					(
					crBrush,
					new Point[]{new Point((int)end2.X-size, (int)end2.Y-size/2-1),
								   new Point((int)end2.X, (int)end2.Y),
								   new Point((int)end2.X-size, (int)end2.Y+size/2+1)}
					);
				// The line stops at the arrow's base so the thick pen does not blunt the tip.
				p4h.X-=size;			
			}
			else if (end1.X>end2.X)
			{
				g.FillPolygon
					(
					crBrush,
					new Point[]{new Point((int)end2.X+size, (int)end2.Y-size/2-1),
								   new Point((int)end2.X+size, (int)end2.Y+size/2+1),
								   new Point((int)end2.X, (int)end2.Y)}
					);
				p4h.X+=size;			
			}
			else if (end1.Y>end2.Y)
			{
				g.FillPolygon
					(
					crBrush,
					new Point[]{new Point((int)end2.X-size/2-1, (int)end2.Y+size),
								   new Point((int)end2.X+size/2+1, (int)end2.Y+size),
								   new Point((int)end2.X, (int)end2.Y)}
					);
				p4h.Y+=size;			
			}
			else if (end1.Y<end2.Y)
			{
				g.FillPolygon
					(
					crBrush,
					new Point[]{new Point((int)end2.X-size/2-1, (int)end2.Y-size),
								   new Point((int)end2.X, (int)end2.Y),
								   new Point((int)end2.X+size/2+1, (int)end2.Y-size)}
					);
				p4h.Y-=size;			
			}
			if (useOneMorePoint)
				g.DrawLines(crPen, new PointF[]{LinesPoints[0],LinesPoints[1],
							  LinesPoints[2],LinesPoints[3],LinesPoints[4],p4h});
			else
				g.DrawLines(crPen, new PointF[]{LinesPoints[0],LinesPoints[1],
							  LinesPoints[2],LinesPoints[3],p4h});
			// A horizontal middle segment gets the label centred 13 pixels above it; a vertical
			// one gets it 4 pixels to its right, at mid-height.
			if (Configuration.ShowConnectionPriority)
				if (LinesPoints[2].Y==LinesPoints[3].Y)
					g.DrawString(priority.ToString(), Common.ScaledFont[8], crBrush, 
								 LinesPoints[2].X+(LinesPoints[3].X-LinesPoints[2].X-10)/2,
								 LinesPoints[2].Y-13);
				else
					g.DrawString(priority.ToString(), Common.ScaledFont[8], crBrush, 
								 LinesPoints[2].X+4,
								 LinesPoints[2].Y+(LinesPoints[3].Y-LinesPoints[2].Y-13)/2);
		}
		/// <summary>
		/// ¬ыбор цвета св€зи
		/// </summary>
		public void Colorize()
		{
			// Must be called again whenever isSelected changes, because Paint uses only the pen
			// and brush built here.
			Color c;
			int size;
			if (isSelected)
			{
				c=Configuration.SelectedConnectionLineColor;
				size=Configuration.SelectedConnectionLineSize;
			}
			else
			{
				c=Configuration.ConnectionLineColor;
				size=Configuration.ConnectionLineSize;
			}
			crPen=new Pen(c, size);
			crBrush=new SolidBrush(c);
		}
		/// <summary>
		/// ќбновление св€зи
		/// </summary>
		public void Update()
		{
			// Points 0 and 5 sit on the pins, points 1 and 4 are stubs 15 pixels out along each
			// pin's direction, and points 2 and 3 are the bends. Any manual drag is overwritten.
			Point pStart, pEnd;
			PinOrient or1, or2;
			Point p2, p3;
			pStart=new Point(from.GlobalPoint().X, from.GlobalPoint().Y);
			pEnd=new Point(to.GlobalPoint().X, to.GlobalPoint().Y);
			LinesPoints[0]=pStart;
			LinesPoints[5]=pEnd;
			or1=from.orient;
			or2=to.orient;
			// Expanded pins are viewed from inside their macro, so the orientation is shifted two
			// places in PinOrient, the same relation used below to detect facing pins.
			if (from.isExpanded)
				or1=(PinOrient)((((int)or1)+2)%4);
			if (to.isExpanded)
				or2=(PinOrient)((((int)or2)+2)%4);
			//пр€ма€, от которой начинаетс€ соединение
			switch (or1)
			{
				case PinOrient.Bottom:
					pStart.Y+=15;
					break;
				case PinOrient.Top: 
					pStart.Y-=15;
					break;
				case PinOrient.Right:
					pStart.X+=15;
					break;
				case PinOrient.Left:
					pStart.X-=15;
					break;
			}
			LinesPoints[1]=pStart;
			//пр€ма€, к которой оканчиваетс€ соединение
			switch (or2)
			{
				case PinOrient.Bottom:
					pEnd.Y+=15;
					break;
				case PinOrient.Top: 
					pEnd.Y-=15;
					break;
				case PinOrient.Right:
					pEnd.X+=15;
					break;
				case PinOrient.Left:
					pEnd.X-=15;
					break;
			}
			LinesPoints[4]=pEnd;
			//точка-ориентир в привзл€зке пр€мых 1 и 2
			if (((int)or1+2)%4==(int)or2)
			{
				if ((or1==PinOrient.Right && pStart.X<=pEnd.X)||
					(or1==PinOrient.Left && pStart.X>=pEnd.X))
				{
					p2=new Point((pStart.X+pEnd.X)/2, pStart.Y);
					p3=new Point((pStart.X+pEnd.X)/2, pEnd.Y);
					LinesPoints[1]=LinesPoints[0];
					LinesPoints[4]=LinesPoints[5];
					cursors[0]=cursors[2]=Cursors.Default;
					cursors[1]=Cursors.SizeWE;
				}
				else
				{
					// The source points away from the target, so the middle segment runs
					// horizontally at mid-height between the stubs. That segment drags vertically,
					// and both vertical legs drag sideways.
					p2=new Point(pStart.X, (pStart.Y+pEnd.Y)/2);
					p3=new Point(pEnd.X, (pStart.Y+pEnd.Y)/2);
					cursors[0]=cursors[2]=Cursors.SizeWE;
					cursors[1]=Cursors.SizeNS;
				}
			}
			else
			{
				// Both pins point the same horizontal way, so the vertical segment goes at the
				// outermost stub. For Right with stub x values 120 and 200, it goes at x=200.
				if (or1==or2 && ((or1==PinOrient.Left)||(or1==PinOrient.Right)))
				{
					int x;
					if (or1==PinOrient.Right)
					{
						if(pStart.X>pEnd.X)
							x=pStart.X;
						else
							x=pEnd.X;
					}
					else
						{
							if(pStart.X<pEnd.X)
								x=pStart.X;
							else
								x=pEnd.X;
						}
					p2=new Point(x, pStart.Y);
					p3=new Point(p2.X, pEnd.Y);
					LinesPoints[1]=LinesPoints[0];
					LinesPoints[4]=LinesPoints[5];
					cursors[0]=cursors[2]=Cursors.Default;
					cursors[1]=Cursors.SizeWE;
				}
				else
					if (or1==or2 && or1==PinOrient.Bottom)
				{
					// Both pins point down, so the horizontal segment goes at the start's Y when
					// the start stub is lower on screen and the X values differ; otherwise it goes
					// at the end's Y.
					if ((pStart.X<pEnd.X && pStart.Y>pEnd.Y)||
						(pStart.X>pEnd.X && pStart.Y>pEnd.Y))
					{
						p2=new Point(pStart.X, pStart.Y);
						p3=new Point(pEnd.X, pStart.Y);
					}
					else
					{
						p2=new Point(pStart.X, pEnd.Y);
						p3=new Point(pEnd.X, pEnd.Y);
					}
					LinesPoints[1]=LinesPoints[0];
					LinesPoints[4]=LinesPoints[5];
					cursors[0]=cursors[2]=Cursors.Default;
					cursors[1]=Cursors.SizeNS;
				}
				else
					{
						int middleX=(pStart.X+pEnd.X)/2;
						// Mixed orientations use a vertical middle at mid-X. If a horizontal stub
						// points away from the other end, the middle moves to that stub's X and
						// that stub collapses onto its pin. Otherwise the horizontal-pin side
						// collapses.
						if ((or1==PinOrient.Right && pStart.X>pEnd.X)||
							((or1==PinOrient.Left) && pStart.X<pEnd.X))
						{
							middleX=pStart.X;
							LinesPoints[1]=LinesPoints[0];
							cursors[0]=Cursors.Default;
							cursors[2]=Cursors.SizeNS;
						}
						else if( (or2==PinOrient.Right && pEnd.X>pStart.X)||
							(or2==PinOrient.Left && pEnd.X<pStart.X))
						{
							middleX=pEnd.X;
							LinesPoints[4]=LinesPoints[5];
							cursors[0]=Cursors.SizeNS;
							cursors[2]=Cursors.Default;
						}
						else
							if (or1==PinOrient.Right || or1==PinOrient.Left)
						{
							LinesPoints[1]=LinesPoints[0];
							cursors[0]=Cursors.Default;
							cursors[2]=Cursors.SizeNS;
						}
						else
						{
							LinesPoints[4]=LinesPoints[5];
							cursors[0]=Cursors.SizeNS;
							cursors[2]=Cursors.Default;
						}
						p2=new Point(middleX, pStart.Y);
						p3=new Point(middleX, pEnd.Y);
						cursors[1]=Cursors.SizeWE;
					}
			}
			LinesPoints[2]=p2;
			LinesPoints[3]=p3;
		}
		/// <summary>
		/// ”становка курсоров внутри зоны перемещени€ точек 1,2,3,4
		/// </summary>
		public void SetCursors()
		{
			// Repeats Update's cursor choice without moving any point, so routes restored from
			// disk keep their shape. The comparisons use pin points 0 and 5, since the stubs may
			// already have been collapsed.
			PinOrient or1, or2;
			or1=from.orient;
			or2=to.orient;
			if (from.isExpanded)
				or1=(PinOrient)((((int)or1)+2)%4);
			if (to.isExpanded)
				or2=(PinOrient)((((int)or2)+2)%4);
			//ориентир
			if (((int)or1+2)%4==(int)or2)
			{
				if ((or1==PinOrient.Right && LinesPoints[0].X<=LinesPoints[5].X)||
					(or1==PinOrient.Left && LinesPoints[0].X>=LinesPoints[5].X))
				{
					cursors[0]=cursors[2]=Cursors.Default;
					cursors[1]=Cursors.SizeWE;
				}
				else
				{
					cursors[0]=cursors[2]=Cursors.SizeWE;
					cursors[1]=Cursors.SizeNS;
				}
			}
			else
			{
				if (or1==or2 && ((or1==PinOrient.Left)||(or1==PinOrient.Right)))
				{
					cursors[0]=cursors[2]=Cursors.Default;
					cursors[1]=Cursors.SizeWE;
				}
				else
					if (or1==or2 && or1==PinOrient.Bottom)
				{
					cursors[0]=cursors[2]=Cursors.Default;
					cursors[1]=Cursors.SizeNS;
				}
				else
				{
					if ((or1==PinOrient.Right && LinesPoints[0].X>LinesPoints[5].X)||
						((or1==PinOrient.Left) && LinesPoints[0].X<LinesPoints[5].X))
					{
						cursors[0]=Cursors.Default;
						cursors[2]=Cursors.SizeNS;
					}
					else if( (or2==PinOrient.Right && LinesPoints[5].X>LinesPoints[0].X)||
						(or2==PinOrient.Left && LinesPoints[5].X<LinesPoints[0].X))
					{
						cursors[0]=Cursors.SizeNS;
						cursors[2]=Cursors.Default;
					}
					else
						if (or1==PinOrient.Right || or1==PinOrient.Left)
					{
						cursors[0]=Cursors.Default;
						cursors[2]=Cursors.SizeNS;
					}
					else
					{
						cursors[0]=Cursors.SizeNS;
						cursors[2]=Cursors.Default;
					}
					cursors[1]=Cursors.SizeWE;
				}
			}
		}
		/// <summary>
		/// ≈сли св€зь выбрана, то установить флаг select на true
		/// </summary>
		/// <param name="x">x-координата</param>
		/// <param name="y">y-координата</param>
		public bool IsSelected(int x, int y, int range)
		{
			// A hit clears every other selection in the parent macro, records the hit segment for
			// Move, and refreshes the properties. A miss still resets line_ind to -1.
			if ((line_ind=isSelect(x, y, range))>=0)
			{
				ParentMacro.UnselectAll();
				ParentMacro.SelectedConnection.Add(this);
				SelectOn();
				ParentMacro.SetProperties();
				return true;
			}
			else
				return false;
		}
		/// <summary>
		/// ѕровер€ет включен ли
		/// </summary>
		/// <param name="x">x-координата</param>
		/// <param name="y">y-координата</param>
		private int isSelect(int x, int y, int range)
		{
			// Returns the first segment, from 0 to 4, within range of (x,y). Equal X means
			// vertical; for (100,50)-(100,90) with range 3, a hit needs 97<x<103 and 47<y<93.
			// Collapsed zero-length segments count as vertical.
			for (int i=0; i<LinesPoints.Length-1; i++)
			{
				if (LinesPoints[i].X==LinesPoints[i+1].X)
				{
					if (x>LinesPoints[i].X-range && x<LinesPoints[i].X+range)
					{
						if (LinesPoints[i].Y<LinesPoints[i+1].Y)
						{
							if (y>LinesPoints[i].Y-range && y<LinesPoints[i+1].Y+range)
								return i;
						}
						else
						{
							if (y<LinesPoints[i].Y-range && y>LinesPoints[i+1].Y+range)
								return i;
						}
					}
				}
				else if (y>LinesPoints[i].Y-range && y<LinesPoints[i].Y+range)
				{
					if (LinesPoints[i].X<LinesPoints[i+1].X)
					{
						if (x>LinesPoints[i].X-range && x<LinesPoints[i+1].X+range) return i;
					}
					else
					{
						if (x<LinesPoints[i].X-range && x>LinesPoints[i+1].X+range) return i;
					}
				}
			}
            return -1;
		}
		/// <summary>
		/// ѕопытка переместить линию, точку 1,2 или 3, 4, возвращает курсор, котоырй должен измен€тьс€
		/// дл€ указани€ возможеых действий c точкой св€зи
		/// </summary>
		/// <param name="x">x-координата события</param>
		/// <param name="y">y-координата</param>
		public Cursor Move(int x, int y)
		{
			// Segment 0, segment 4 and misses are ignored, so points 0 and 5 stay on the pins. For
			// line_ind 2 with cursors[1]=SizeWE, points 2 and 3 both take the new x, which shifts
			// the vertical segment sideways.
			if (line_ind>0 && line_ind<4)
			{
				if (cursors[line_ind-1]==Cursors.SizeWE)
				{
					LinesPoints[line_ind].X=x;
					LinesPoints[line_ind+1].X=x;
					return Cursors.SizeWE;
				}
				else if (cursors[line_ind-1]==Cursors.SizeNS)
				{
					LinesPoints[line_ind].Y=y;
					LinesPoints[line_ind+1].Y=y;
					return Cursors.SizeNS;
				}
			}
			return Cursors.Default;
		}
		public void Translate(int dX, int dY)
		{
			// Screen deltas are converted with the destination pin's scale and applied to all six
			// points, including those on the pins.
			float deltaX=dX/to.scale;
			float deltaY=dY/to.scale;
			for (int i=0; i<LinesPoints.Length; i++)
			{
				LinesPoints[i].X+=deltaX;
				LinesPoints[i].Y+=deltaY;
			}
		}

		/// <summary>
		/// Deselects the connection
		/// </summary>
		public void SelectOff()
		{
			from.SelectOff();
			to.SelectOff();
			isSelected=false;
			Colorize();
		}
		/// <summary>
		/// Selects the connection
		/// </summary>
		public void SelectOn()
		{
			from.SelectOn();
			to.SelectOn();
			isSelected=true;
			Colorize();
		}
		public void Delete()
		{
			from.ConnectionList.Remove(this);
			// The source name is released only for an expanded macro pin that has no links left
			// and is not on the project, or for a register pin that has no links left.
			if ((from.isMacroPin && from.isExpanded && from.ConnectionList.Count==0 &&
				from.ParentObject.ObjType!=ObjectType.Project)
				||
				(from.ParentObject.ObjType==ObjectType.Register
				&& from.ConnectionList.Count==0))
			{
				Common.RemoveName(from.Name);
				from.SetName("");
			}
			to.ConnectionList.Remove(this);
			// A destination macro pin listed in its parent's O_list gets a fresh name from its
			// IOType prefix, and that name is pushed on downstream. Other destinations are simply
			// left unnamed.
			if (to.isMacroPin)
			{
				if (to.ParentObject.O_list.Contains(to))
					to.SetName(Common.NextName(GlobalConst.IONames[(int)to.IOType]));
				else
					to.SetName("");
				setNameRec(to);
			}
			else
				to.SetName("");
		}
		#region Properties
		public int Priority
		{
			get {return priority;}
			set {priority=value;}
		}
		#endregion
		#region Serialization
		/// <summary>
		/// ¬озвращает сериализованную св€зь
		/// </summary>
		public SerializedConnection SerializeConnection()
		{
			// Fills and returns the same scon object on every call, so a value returned earlier
			// changes too.
			scon.from=from.siopin;
			scon.to=to.siopin;
			for (int i=0; i<LinesPoints.Length; i++)
				scon.LinesPoints[i]=LinesPoints[i];
			scon.isVirtual=false;
			scon.priority=priority;
			scon.ParentMacro=ParentMacro.smac;
			return scon;
		}
		/// <summary>
		/// ”станавливает сериализованную св€зь
		/// </summary>
		/// <param name="sc">св€зь</param>
		public void DeserializeConnection(SerializedConnection sc, Macro m)
		{
			scon=sc;
			ParentMacro=m;
			// Each serialized pin keeps its live IOPin in Parent. That link is set before
			// DeserializeIOPin runs, so later links to the same pin reuse that object instead of
			// creating another.
			if (scon.from.Parent==null)
			{
				IOPin temp=new IOPin();
				scon.from.Parent=temp;
				if (scon.from.ParentObject.ParentMacro==null)
					temp.DeserializeIOPin(scon.from, null);
				else
					temp.DeserializeIOPin(scon.from, (Object)scon.from.ParentObject.ParentMacro.Parent);
			}
			from=(IOPin)scon.from.Parent;
			from.ConnectionList.Add(this);
			if (scon.to.Parent==null)
			{
				IOPin temp=new IOPin();
				scon.to.Parent=temp;
				if (scon.to.ParentObject.ParentMacro==null)
					temp.DeserializeIOPin(scon.to, null);
				else
					temp.DeserializeIOPin(scon.to, (Object)scon.to.ParentObject.ParentMacro.Parent);
			}
			to=(IOPin)scon.to.Parent;
			to.ConnectionList.Add(this);
			// The saved route is restored point by point, and SetCursors is used instead of Update
			// so that dragged segments keep their positions.
			LinesPoints=new PointF[6];
			for (int i=0; i<LinesPoints.Length; i++)
				LinesPoints[i]=scon.LinesPoints[i];
			Priority=scon.priority;
			SetCursors();
			Colorize();
		}
		#endregion
	}
	/// <summary>
	/// Relies on config.cfn in the working directory. It reads the file, writes copy 1, reads copy
	/// 1 back and writes copy 2. It then checks that copy 1 has the original's length and that
	/// copies 1 and 2 match byte for byte.
	/// </summary>
	[TestFixture]
	public class ConfigurationFileTest
	{
		/// <summary>
		/// Тест функции чтения конфигурации
		/// </summary>
		[Test]
		public void ConfigurationFileReadWriteTest()
		{
			try
			{
				Configuration.readConfiguration("config.cfn");
			}
			catch (Exception e)
			{
				Assert.Fail(e.Message);
				return;
			}
			Configuration.writeConfiguration("config_cpy1.cfn");
			try
			{
				Configuration.readConfiguration("config_cpy1.cfn");
			}
			catch (Exception e)
			{
				Assert.Fail(e.Message);
				return;
			}
			Configuration.writeConfiguration("config_cpy2.cfn");
			Stream f1 = File.OpenRead("config.cfn");
			Stream f2 = File.OpenRead("config_cpy1.cfn");
			Stream f3 = File.OpenRead("config_cpy2.cfn");
			// Only the length is compared against the original; byte equality is checked between
			// the two written copies.
			Assert.AreEqual(f1.Length, f2.Length, "Copy of config file size error!");
			f1.Close();
			int i1, i2;
			do
			{
				i1=f2.ReadByte();
				i2=f3.ReadByte();
				Assert.AreEqual(i1, i2, "Read/write configuration file test error!");
			}
			while ((i1 != -1) && (i2 != -1));
			f2.Close();
			f3.Close();
		}

		/// <summary>
		/// Тест функции чтения несуществующего файла конфигурации
		/// </summary>
		[Test]
		public void ConfigurationFileFakeFileReadTest()
		{
			try
			{
				// A missing file must throw. The AssertionException from Assert.Fail is rethrown
				// so that the general catch below cannot swallow it.
				Configuration.readConfiguration("fakefile.cfn");
				Assert.Fail("Expected exception");
			}
			catch (AssertionException)
			{
				throw;
			}
			catch (Exception)
			{
			}
		}
	}
}
