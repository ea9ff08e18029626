/*
 * Models one input or output pin of a diagram element: its type, slot number, orientation,
 * displayed value, format and attached links. The parent object owns the pin through its I_list or
 * O_list. Add and Remove keep the Nr slot numbers contiguous and refresh links, and pin names are
 * drawn from and returned to the shared name pool in Common. Paint, GlobalPoint and
 * ClientRectangle all derive positions from Nr and the Configuration pin sizes, so a layout change
 * must be made in all three. During a test run, SetValue forwards input values to Test, and
 * TestInit primes the change highlighting that Paint uses.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using PrivoMex;

namespace PrivoMex
{
	public class IOPin
	{
		//Objects Variables
		public string Name;
		public int Width, Height;

		/// <summary>
		/// Mirror treats the four orientations as a cycle and adds 2 modulo 4, so value 0 becomes 2
		/// and value 3 becomes 1.
		/// </summary>
		public PinOrient orient;
		public bool isMirrored;

		/// <summary>
		/// Changed through SetValue so the test hook runs; the init constructor and
		/// DeserializeIOPin assign it directly and skip that hook.
		/// </summary>
		private int Value;
		/// <summary>
		/// Slot position within the parent's input or output list; slot 0 is drawn first, and every
		/// y offset below is a multiple of it.
		/// </summary>
		public int Nr;
		public bool isMacroPin;
		public bool isExpanded;
		public bool isSelected;

		/// <summary>
		/// Its ObjType decides naming, test forwarding and which geometry branch applies; SetValue
		/// and TestInit dereference it, so it must be set before either runs during a test.
		/// </summary>
		public Object ParentObject;
		public ArrayList ConnectionList;
		/// <summary>
		/// The enum order matters: every type up to AI is treated as an input (I_list) and every
		/// later type as an output (O_list), so reordering IOType changes list membership, naming
		/// and geometry.
		/// </summary>
		public IOType IOType;

		public ValFormat Format;

		public float scaleIO;
		public float translateIO;

		//Editor Variables
		public bool mark;
		/// <summary>
		/// Cleared together with mark by Unmark.
		/// </summary>
		public string var;

		public string ShortDescr;
		public string Description;

		//Temporary Test Variables
		private int lastCurVal;

		/// <summary>
		/// Created by the init constructor and CopyInstance and replaced by DeserializeIOPin;
		/// SerializeIOPin fills and returns this same instance, so each call overwrites the
		/// previous result.
		/// </summary>
		public SerializedIOPin siopin;

		/// <summary>
		/// Constructor of IOPin.
		/// </summary>
		/// 
		public IOPin()
		{
			// Only flags and format are set here; ConnectionList, siopin and ParentObject stay
			// null until a caller such as CopyInstance assigns them.
			isExpanded = false;
			isSelected = false;
			isMacroPin = false;
			Format = ValFormat.Fixed;
			scaleIO = 0;
		}

		/// <summary>
		/// Init Constructor of IOPin.
		/// </summary>
		/// 
		public IOPin(IOType t, int nr, PinOrient orient_, string sd, string d, string f, Object p)
		{
			siopin = new SerializedIOPin();
			orient = orient_;
			isMirrored = false;
			// Only output types (after AI) get a fresh pooled name, and not when the parent is a
			// VarValue; other pins start with an empty name, which makes Paint show the value
			// instead.
			if (t > IOType.AI)
				if (p.ObjType != ObjectType.VarValue)
					Name = Common.NextName(IOConst.IONames[(int)t]);
				else
					Name = "";
			else
				Name = "";
			IOType = t;
			Value = 0;
			// Maps the format text to ValFormat; an unrecognised or null string falls through to
			// Fixed.
			switch (f)
			{
				case "Decimal":
					Format = ValFormat.Decimal;
					break;
				case "Hex":
					Format = ValFormat.Hex;
					break;
				case "Fixed":
					Format = ValFormat.Fixed;
					break;
				case "Digital":
					Format = ValFormat.Digital;
					break;
				case "Date":
					Format = ValFormat.Date;
					break;
				case "Time":
					Format = ValFormat.Time;
					break;
				default:
					Format = ValFormat.Fixed;
					break;
			}
			ShortDescr = sd;
			Description = d;
			Nr = nr;
			ConnectionList = new ArrayList();
			ParentObject = p;
			isExpanded = false;
			isMacroPin = false;
			scaleIO = 0;
		}

		/// <summary>
		/// Instance Constructor for copy/paste.
		/// </summary>
		/// 
		public IOPin CopyInstance(Object p)
		{
			IOPin ioinst = new IOPin();
			ioinst.siopin = new SerializedIOPin();
			ioinst.IOType = this.IOType;
			ioinst.Nr = this.Nr;
			ioinst.Format = this.Format;
			ioinst.orient = this.orient;
			ioinst.ShortDescr = this.ShortDescr;
			ioinst.Description = this.Description;
			// The parent is assigned before SetValue on purpose, because SetValue reads
			// ParentObject.ObjType while a test is running.
			ioinst.ParentObject = p;
			ioinst.isMirrored = this.isMirrored;
			ioinst.SetValue(this.GetValue());
			// Reuses the source name as is; no new name is drawn from the pool and none is
			// registered.
			ioinst.SetName(this.Name);
			ioinst.isMacroPin = this.isMacroPin;
			ioinst.isExpanded = this.isExpanded;
			ioinst.scaleIO = this.scaleIO;
			ioinst.translateIO = this.translateIO;

			// The copy starts with no links, so the source pin's connections are not shared.
			ioinst.ConnectionList = new ArrayList();
			// Overrides the copied flag, so every copy starts collapsed.
			ioinst.isExpanded = false;
			return (ioinst);
		}

		/// <summary>
		/// Mirror the IOPin.
		/// </summary>
		/// 
		public void Mirror()
		{
			orient = (PinOrient)(((int)orient + 2) % 4);
			isMirrored = !isMirrored;
		}

		/// <summary>
		/// Give up name.
		/// </summary>
		/// 
		public void GiveName()
		{
			// Draws the next pooled name for this pin's type; any previous name is not returned to
			// the pool.
			Name = Common.NextName(IOConst.IONames[(int)IOType]);
		}

		/// <summary>
		/// Set IOPin's Value.
		/// </summary>
		/// 
		public void SetValue(int val)
		{
			Value = val;
			// In a test run, only AI and DI pins whose parent is the Project push their value on
			// to Test; all other pins just store it.
			if (Configuration.InTest)
			{
				if (ParentObject.ObjType == ObjectType.Project)
				{
					if (IOType == IOType.AI || IOType == IOType.DI)
					{
						Test.SetIO(this, val);
					}
				}
			}
		}

		/// <summary>
		/// Return IOPin's Value.
		/// </summary>
		/// 
		public int GetValue()
		{
			return (Value);
		}

		/// <summary>
		/// Set IOPin's Name.
		/// </summary>
		/// 
		public void SetName(string s)
		{
			Name = s;
		}

		/// <summary>
		/// Prepare the IOPin for a test run.
		/// </summary>
		/// 
		public void TestInit()
		{
			// Project-level pins start one off from Value, so the first Paint in a test sees a
			// change and highlights the pin; other pins start out matching.
			lastCurVal = Value;
			if (ParentObject.ObjType == ObjectType.Project)
			{
				lastCurVal = Value + 1;
			}
		}

		/// <summary>
		/// Paint an IOPin on Project at object width.
		/// </summary>
		/// 
		public void Paint(Graphics g, int obj_x, int obj_y, int object_width)
		{
			// Left pins are drawn at obj_x. Right pins are placed past the object body plus one
			// pin width; for example obj_x 100, width 80 and SizeOfPin.X 20 give 200.
			int pin_x = obj_x;

			if (orient == PinOrient.Right)
			{
				pin_x = obj_x + object_width;
				if (!isExpanded)
					pin_x += Configuration.SizeOfPin.X;
				else
					pin_x += Configuration.SizeOfExpandedPin.X + 1;
			}

			SolidBrush PinColor = new SolidBrush(Configuration.IOColor[(int)IOType]);
			// Selection colour replaces the per-type colour.
			if (isSelected == true)
				PinColor = new SolidBrush(Configuration.IOSelColor);
			Pen p = new Pen(Color.Black, 1);
			Font f = new Font("Microsoft Sans Serif", 8, FontStyle.Bold);
			Font normalFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
			Font italicFont = new Font("Microsoft Sans Serif", 7, FontStyle.Italic);
			SolidBrush shortbrush = new SolidBrush(Configuration.ValuesNameColor);

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			string ValueToPrint = Name;
			SolidBrush NameColor = new SolidBrush(Configuration.ValuesNameColor);

			// Side pins show their value rather than their name when the name is empty, or, during
			// a test on the Project, for DO and AO pins or when EmulateIO is on.
			if ((orient == PinOrient.Left) || (orient == PinOrient.Right))
				if ((Name == "") || ((ParentObject.ObjType == ObjectType.Project) && Configuration.InTest && (
                    (IOType == IOType.DO) ||
                    (IOType == IOType.AO) ||
                    (Configuration.EmulateIO))))
                {
					if (IOType <= IOType.DI || IOType == IOType.DO)
					{
						// The cast keeps only the low 8 bits, so 257 prints as "1" and -1 as
						// "255".
						byte NormalValue = (byte)Value;
						ValueToPrint = NormalValue.ToString();
						NameColor = new SolidBrush(Configuration.ValuesDigitalColor);
					}
					else
					{
						ValueToPrint = Common.FormatValue(Value, Format);
						// Digital has no case here, so it keeps the default name colour.
						switch (Format)
						{
							case ValFormat.Fixed:
								NameColor = new SolidBrush(Configuration.ValuesFixedColor);
								break;

							case ValFormat.Decimal:
								NameColor = new SolidBrush(Configuration.ValuesDecimalColor);
								break;

							case ValFormat.Hex:
								NameColor = new SolidBrush(Configuration.ValuesHexColor);
								break;

							case ValFormat.Date:
								NameColor = new SolidBrush(Configuration.ValuesDateColor);
								break;

							case ValFormat.Time:
								NameColor = new SolidBrush(Configuration.ValuesTimeColor);
								break;
						}
					}

					// A changed value paints the pin dark gray once; updating lastCurVal means the
					// next Paint reverts to normal unless the value changes again.
					if ((Configuration.InTest) && (lastCurVal != Value))
					{
						PinColor = new SolidBrush(Color.DarkGray);
						lastCurVal = Value;
					}
				}

			int pin_y;
			RectangleF rect;

			if (isExpanded == true)
			{
                // Expanded slots are SizeOfExpandedPin.Y + 20 apart, starting 60 below the object;
                // with Y 50, slot 2 starts at obj_y + 200.
                pin_y = obj_y + 60 + (Configuration.SizeOfExpandedPin.Y + 20) * Nr;
                
				g.FillRectangle(PinColor, pin_x, pin_y,
								Configuration.SizeOfExpandedPin.X, Configuration.SizeOfExpandedPin.Y);

				// The top 13 pixels hold the value or name, followed by a separator line, then the
				// short description at +15 and the long description from +28 to the bottom.
				rect = new RectangleF(pin_x, pin_y, Configuration.SizeOfExpandedPin.X, 13);
				g.DrawString(ValueToPrint, f, NameColor, rect, format);

				g.DrawLine(p, pin_x, pin_y + 13, pin_x + Configuration.SizeOfExpandedPin.X, pin_y + 13);

				rect = new RectangleF(pin_x, pin_y + 15, Configuration.SizeOfExpandedPin.X, 13);
				g.DrawString(ShortDescr, normalFont, shortbrush, rect, format);

				rect = new RectangleF(pin_x, pin_y + 28,
									  Configuration.SizeOfExpandedPin.X, Configuration.SizeOfExpandedPin.Y - 28);
				g.DrawString(Description, italicFont, shortbrush, rect);
			}
			else
			{
				if (orient == PinOrient.Bottom || orient == PinOrient.Top)
				{
					if (IOType == IOType.DO || IOType == IOType.AO)
					{
						// Output register pins move right by one pin width plus 2, so they sit
						// next to the input pin of the same slot.
						obj_x += 2 + Configuration.SizeOfRegPin.X;
					}

					// With SizeOfRegPin.X 10, an input in slot 1 starts at obj_x + 14 and an
					// output in slot 1 at obj_x + 26.
					Rectangle reg = new Rectangle(obj_x + 2 + Nr * (Configuration.SizeOfRegPin.X + 2), obj_y + 48,
												  Configuration.SizeOfRegPin.X, Configuration.SizeOfRegPin.Y);

					g.FillRectangle(PinColor, reg);
					g.DrawRectangle(p, reg);

					PointF[] triangle = new PointF[3];


					// Inputs on the bottom and outputs on the top get a triangle with its apex at
					// the top edge; every other case flips it so the apex points down.
					if (((IOType <= IOType.AI) && (orient == PinOrient.Bottom)) || ((IOType == IOType.DO || IOType == IOType.AO) && (orient == PinOrient.Top)))
					{
						triangle[0].X = obj_x + 4 + Nr * (Configuration.SizeOfRegPin.X + 2) +
										(Configuration.SizeOfRegPin.X - 1 - 2) / 2;
						triangle[0].Y = obj_y + 50;

						triangle[1].X = obj_x + Nr * (Configuration.SizeOfRegPin.X + 2) + Configuration.SizeOfRegPin.X + 1;
						triangle[1].Y = obj_y + 46 + Configuration.SizeOfRegPin.Y;

						triangle[2].X = obj_x + 4 + Nr * (Configuration.SizeOfRegPin.X + 2);
						triangle[2].Y = triangle[1].Y;

						g.FillPolygon(Brushes.Black, triangle);
					}
					else
					{
						triangle[0].X = obj_x + 4 + Nr * (Configuration.SizeOfRegPin.X + 2);
						triangle[0].Y = obj_y + 51;

						triangle[1].X = obj_x + Nr * (Configuration.SizeOfRegPin.X + 2) + Configuration.SizeOfRegPin.X + 1;
						triangle[1].Y = triangle[0].Y;

						triangle[2].X = obj_x + 4 + Nr * (Configuration.SizeOfRegPin.X + 2) +
										(Configuration.SizeOfRegPin.X - 1 - 2) / 2;
						triangle[2].Y = obj_y + 47 + Configuration.SizeOfRegPin.Y;

						g.FillPolygon(Brushes.Black, triangle);
					}
				}
				else
				{
					// Collapsed side pins are SizeOfPin.Y + 5 apart, starting 18 below the object.
					pin_y = obj_y + 18 + (Configuration.SizeOfPin.Y + 5) * Nr;

					g.FillRectangle(PinColor, pin_x, pin_y, Configuration.SizeOfPin.X, Configuration.SizeOfPin.Y);
					g.DrawRectangle(p, pin_x, pin_y, Configuration.SizeOfPin.X, Configuration.SizeOfPin.Y);

					rect = new RectangleF(pin_x, pin_y + 1, Configuration.SizeOfPin.X, Configuration.SizeOfPin.Y - 1);
					g.DrawString(ValueToPrint, normalFont, NameColor, rect, format);

					// The short description goes inside the object body; right pins align it far
					// so the text sits against the pin.
					rect = new RectangleF(obj_x + Configuration.SizeOfPin.X, pin_y + 1, object_width,
										  Configuration.SizeOfPin.Y - 1);
					if (orient == PinOrient.Right)
						format.Alignment = StringAlignment.Far;
					else
						format.Alignment = StringAlignment.Near;
					g.DrawString(ShortDescr, normalFont, shortbrush, rect, format);
				}
			}
		}

		/// <summary>
		/// Return IOPin's 'Global Point' of pin.
		/// </summary>
		/// 
		public Point GlobalPoint
		{
			// Gives the anchor point where links attach. Expanded pins return coordinates that
			// ignore RealLocation, and non-left expanded pins require a Macro parent. Collapsed
			// pins are centred vertically on their slot.
			get
			{
				if (isExpanded)
				{
					if (orient == PinOrient.Left)
					{
						return new Point(0, Nr * (Configuration.SizeOfExpandedPin.Y + 20) + 60 + (Configuration.SizeOfExpandedPin.Y / 2));
					}
					else
					{
						return new Point(((Macro)ParentObject).ExpandedRealWidth - Configuration.SizeOfExpandedPin.X * 2, Nr * (Configuration.SizeOfExpandedPin.Y + 20) + 60 + (Configuration.SizeOfExpandedPin.Y / 2));
					}

				}
				else
				{
					Point loc = ParentObject.RealLocation;
					switch (orient)
					{
						case PinOrient.Left:
							return new Point(loc.X - 1, Nr * (Configuration.SizeOfPin.Y + 5) + 20 + loc.Y +
									  (Configuration.SizeOfPin.Y / 2));

						case PinOrient.Right:
							return new Point(ParentObject.Width + loc.X, Nr * (Configuration.SizeOfPin.Y + 5) + 20 + loc.Y +
												 (Configuration.SizeOfPin.Y / 2));

						case PinOrient.Bottom:
							// A VarValue is located through its parent register, and outputs sit
							// one register pin width further right than inputs.
							if (ParentObject.ObjType == ObjectType.VarValue)
							{
								VarValue vv = (VarValue)ParentObject;
								Point regl = vv.ParentReg.ValueRealLocation(vv);
								if (IOType <= IOType.AI)
								{
									return new Point(regl.X + 2 + Nr * (Configuration.RegisterWidth + 2) +
													 Configuration.SizeOfRegPin.X / 2, regl.Y + vv.ParentReg.Height);
								}
								else
								{
									return new Point(regl.X + 4 + Nr * (Configuration.RegisterWidth + 2) +
													 Configuration.SizeOfRegPin.X * 3 / 2, regl.Y + vv.ParentReg.Height);
								}
							}
							else
								return new Point(loc.X + 2 + Configuration.SizeOfRegPin.X / 2, loc.Y + ParentObject.Height);

						case PinOrient.Top:
							// Top pins are only resolved for Variable parents; every other parent,
							// like any unhandled orientation, yields (0, 0).
							if (ParentObject.ObjType == ObjectType.Variable)
								return new Point(loc.X + Configuration.SizeOfRegPin.X / 2, loc.Y);
							else
								return new Point(0, 0);

						default:
							return new Point(0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Return IOPin's 'Client Rectangle' of pin.
		/// </summary>
		/// 
		public Rectangle ClientRectangle
		{
			// Gives the pin's hit area using the same slot arithmetic as GlobalPoint. Top pins and
			// bottom pins of non-VarValue parents return an empty rectangle, so they cannot be
			// hit.
			get
			{
				if (isExpanded)
				{
					if (orient == PinOrient.Left)
					{
						return new Rectangle(-Configuration.SizeOfExpandedPin.X,
											Nr * (Configuration.SizeOfExpandedPin.Y + 20) + 60,
											Configuration.SizeOfExpandedPin.X, Configuration.SizeOfExpandedPin.Y);
					}
					else
					{
						return new Rectangle(((Macro)ParentObject).ExpandedRealWidth - Configuration.SizeOfExpandedPin.X * 2,
											Nr * (Configuration.SizeOfExpandedPin.Y + 20) + 60,
											Configuration.SizeOfExpandedPin.X, Configuration.SizeOfExpandedPin.Y);
					}
				}
				else
				{
					Point loc = ParentObject.RealLocation;
					switch (orient)
					{
						case PinOrient.Left:
							return new Rectangle(loc.X, Nr * (Configuration.SizeOfPin.Y + 5) + 20 + loc.Y,
									  Configuration.SizeOfPin.X, Configuration.SizeOfPin.Y);

						case PinOrient.Right:
							return new Rectangle(ParentObject.Width + loc.X - Configuration.SizeOfPin.X,
												 Nr * (Configuration.SizeOfPin.Y + 5) + 20 + loc.Y,
												 Configuration.SizeOfPin.X, Configuration.SizeOfPin.Y);

						case PinOrient.Bottom:
							if (ParentObject.ObjType == ObjectType.VarValue)
							{
								VarValue vv = (VarValue)ParentObject;
								Point regl = vv.ParentReg.ValueRealLocation(vv);
								if (IOType <= IOType.AI)
								{
									return new Rectangle(regl.X + 2 + Nr * (Configuration.RegisterWidth + 2),
														vv.ParentReg.Height + regl.Y - Configuration.SizeOfRegPin.Y,
														Configuration.SizeOfRegPin.X, Configuration.SizeOfRegPin.Y);
								}
								else
								{
									return new Rectangle(regl.X + 4 + Nr * (Configuration.RegisterWidth + 2) +
														 Configuration.SizeOfRegPin.X,
														vv.ParentReg.Height + regl.Y - Configuration.SizeOfRegPin.Y,
														Configuration.SizeOfRegPin.X,
														Configuration.SizeOfRegPin.Y);
								}
							}
							else
								return new Rectangle(0, 0, 0, 0);

						default:
							return new Rectangle(0, 0, 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Add an IOPin.
		/// </summary>
		/// 
		public void Add()
		{
			// Inserts this pin at its Nr by moving every pin at or above it up one slot, then
			// updates their links. For example, with slots 0, 1 and 2 and a new Nr of 1, the old 1
			// and 2 become 2 and 3.
			ArrayList AIO;

			if (IOType <= IOType.AI)
			{
				AIO = ParentObject.I_list;
			}
			else
			{
				AIO = ParentObject.O_list;
			}

			foreach (IOPin iopin in AIO)
			{
				if (iopin.Nr >= this.Nr)
				{
					iopin.Nr++;
					foreach (Link l in iopin.ConnectionList)
					{
						l.Update();
					}
				}
			}

			// Appended at the end, so list order does not follow Nr.
			AIO.Add(this);
		}

		/// <summary>
		/// Remove an IOPin.
		/// </summary>
		/// 
		public void Remove()
		{
			ArrayList AIO;

			if (IOType <= IOType.AI)
			{
				AIO = ParentObject.I_list;
			}
			else
			{
				AIO = ParentObject.O_list;
			}

			// Removed before renumbering, so this pin itself is never decremented. Every higher
			// slot then moves down one and its links are redrawn.
			AIO.Remove(this);

			foreach (IOPin iopin in AIO)
			{
				if (iopin.Nr > this.Nr)
				{
					iopin.Nr--;

					foreach (Link l in iopin.ConnectionList)
					{
						l.Update();
					}
				}
			}

			// Returns the name to the pool so it can be handed out again.
			Common.RemoveName(this.Name);
		}

		/// <summary>
		/// Unmark an IOPin (MacroDevice IO).
		/// </summary>
		/// 
		public void Unmark()
		{
			// Clears the editor marking that is used for MacroDevice IO.
			mark = false;
			var = "";
		}

		/// <summary>
		/// Returns IOPin Serialization.
		/// </summary>
		/// 
		public SerializedIOPin SerializeIOPin()
		{
			// Copies the current state into the shared siopin. The parent reference is whatever
			// the parent's sobj holds at this moment, and each link is serialized by that link
			// itself.
			siopin.Nr = this.Nr;
			siopin.Name = this.Name;
			siopin.ParentObject = this.ParentObject.sobj;
			siopin.ConnectionList = new ArrayList();
			foreach (Link l in this.ConnectionList)
			{
				siopin.ConnectionList.Add(l.SerializeConnection());
			}
			siopin.IOType = this.IOType;
			siopin.isMacroPin = this.isMacroPin;
			siopin.isMirrored = this.isMirrored;
			siopin.Format = this.Format;
			siopin.orient = this.orient;
			siopin.Value = this.Value;
			siopin.ShortDescrLabel = this.ShortDescr;
			siopin.DescriptionLabel = this.Description;
			siopin.Parent = null;
			siopin.scaleIO = this.scaleIO;
			siopin.translateIO = this.translateIO;


			return siopin;
		}

		/// <summary>
		/// Set IOPin from Serialization.
		/// </summary>
		/// 
		public void DeserializeIOPin(SerializedIOPin siopin_, Object po, bool create)
		{
			// Adopts the given record, which becomes the instance a later SerializeIOPin fills.
			siopin = siopin_;

			this.Nr = siopin.Nr;
			this.Name = siopin.Name;
			// Names are registered in the pool only when create is true and the name is non-empty,
			// so loading without create leaves the pool untouched.
			if ((this.Name != "") && (create == true))
				PrivoMex.Common.AddName(siopin.Name);
			this.ParentObject = po;
			// Links are not restored from the record here; the list starts empty.
			this.ConnectionList = new ArrayList();
			this.IOType = (IOType)siopin.IOType;
			this.isMacroPin = siopin.isMacroPin;
			this.isMirrored = siopin.isMirrored;
			this.Format = (ValFormat)siopin.Format;
			this.orient = (PinOrient)siopin.orient;
			// Assigned directly, so no test forwarding happens on load.
			this.Value = siopin.Value;
			this.scaleIO = siopin.scaleIO;
			this.translateIO = siopin.translateIO;
			this.ShortDescr = siopin.ShortDescrLabel;
			this.Description = siopin.DescriptionLabel;
		}
	}
}
