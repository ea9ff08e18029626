/*
 * A static item made of a list of AnimationFrame objects, backed by a row in a static animation
 * table whose ID is the frames' parent. Position and bound are computed from the frames. Paint
 * advances through the frames by elapsed ticks. A grid button opens a dialog whose frames replace
 * the current list. Copy builds detached rows, and Insert adds them to the tables and recreates
 * the frame rows under the new ID.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using PrivoMex.XML;

namespace PrivoMex
{
	public class AnimationPNG : StaticItem 
	{
		static public  CtrlMain.StaticAnimationDataTable StaticAnimationTable;
		protected CtrlMain.StaticAnimationRow data;

	    Button lp;

		ArrayList animationFrames; 
		int currentFrame;
		int last_time; 

		static public void Clear()
		{
			StaticAnimationTable = new CtrlMain.StaticAnimationDataTable();
		}
	
		public AnimationPNG(MainPage p, CtrlMain.StaticItemRow sir, CtrlMain.StaticAnimationRow sar):base(p, sir)
		{
			data=sar;

			// Frames keep the order the rows are returned in, and each frame's NextFrame is used
			// as an index into this list.
			CtrlMain.AnimationFrameRow[] afr=sar.GetAnimationFrameRows();
			animationFrames=new ArrayList();
			foreach(CtrlMain.AnimationFrameRow a in afr)
				animationFrames.Add(new AnimationFrame(a));
			currentFrame=0;
			last_time=Environment.TickCount;
		}

		public AnimationPNG(MainPage p, short x, short y, byte ind):base(p, "Animation", StaticItemType.Animation, x , y, ind)
		{
			data=StaticAnimationTable.NewStaticAnimationRow(); 
			data.Parent_ID=si_data.ID;
			StaticAnimationTable.AddStaticAnimationRow(data);
			animationFrames=new ArrayList();
			currentFrame=0;
			last_time=Environment.TickCount;
		}

		public override void Remove()
		{
			foreach(AnimationFrame f in animationFrames)
				f.Remove();

			StaticAnimationTable.RemoveStaticAnimationRow(data);
			base.Remove ();
		}

		public override StaticItem Copy(int parent_id)
		{
			// NewRow yields a fresh ID that the cloned item array would overwrite, so the ID is
			// saved and restored. These rows are not added to any table here. The copy shares the
			// original's frame objects until Insert rebuilds them.
			CtrlMain.StaticItemRow sir=si_data.Table.NewRow() as CtrlMain.StaticItemRow;
			int id=sir.ID;
			sir.ItemArray=si_data.ItemArray.Clone() as object[];
			sir.ID = id;
			sir.Parent_ID = parent_id; 
			CtrlMain.StaticAnimationRow sar=data.Table.NewRow() as CtrlMain.StaticAnimationRow;
			id=sar.ID;
			sar.ItemArray=data.ItemArray.Clone() as object[];
			sar.ID = id;
			sar.Parent_ID = sir.ID; 
			
			AnimationPNG answ = new AnimationPNG(Parent, sir, sar);
				ArrayList af=new ArrayList();
				foreach(AnimationFrame a in animationFrames)
					af.Add(a);
			answ.animationFrames = af;                
			return answ; 
		}

		public override void Insert(MainPage parent)
		{
			StaticAnimationTable.AddStaticAnimationRow(data);

			ArrayList af=new ArrayList();
			if(animationFrames!=null)
			foreach(AnimationFrame a in animationFrames)
				af.Add(new AnimationFrame(a.X, a.Y, a.Name, a.Time, a.NextFrame, data.ID)) ;
			animationFrames = af;

			base.Insert (parent);
		}

		public override short X
		{
			get
			{
				// X is the smallest frame left edge, or 10000 when there are no frames. Setting it
				// shifts every frame by the same amount: frames at 20 and 50 with X set to 30 give
				// a difference of 10, moving them to 30 and 60.
				short min=10000;	
				foreach(AnimationFrame a in animationFrames)
				{
					Rectangle r=a.Bound;
					if(r.X<min)
						min = (short)r.X;
				}
				return min;
			}
			set
			{
				short dif=(short)(value - X);
				foreach(AnimationFrame a in animationFrames)
				{
					a.X += dif;
				}
			}
		} 
		public override short Y
		{
			get
			{
				short min=10000;	
				foreach(AnimationFrame a in animationFrames)
				{
					Rectangle r=a.Bound;
					if(r.Y<min)
						min = (short)r.Y;
				}
				return min;
			}
			set
			{
				short dif=(short)(value - Y);
				foreach(AnimationFrame a in animationFrames)
				{
					a.Y += dif;
				}
			}
		} 
		public override Rectangle Bound
		{
			get
			{
					// The first pass finds the top-left corner and the second widens the rectangle
					// to the furthest edges. For frames (5,5,10x10) and (20,0,4x4), the first pass
					// gives (5,0). The second pass then sets width 10, height 15, and width 19,
					// for a result of (5,0,19,15). With no frames the result is (10000,10000,0,0).
					Rectangle answ=new Rectangle(10000, 10000, 0, 0);
				foreach(AnimationFrame a in animationFrames)
				{
					Rectangle r=a.Bound;
					if(r.X<answ.X)
						answ.X = r.X;
					if(r.Y<answ.Y)
						answ.Y = r.Y;
				}

				foreach(AnimationFrame a in animationFrames)
				{
					Rectangle r=a.Bound;
					if(r.X+r.Width > answ.X+answ.Width)
						answ.Width = r.X+r.Width - answ.X;
					if(r.Y+r.Height > answ.Y+answ.Height)
						answ.Height = r.Y+r.Height - answ.Y;
				}
				return answ;
			}
		}

		public override void AddProperties(DataGridView dg)
		{
			base.AddProperties(dg);

			dataGridView.Rows.Add(new object[]{"Frames", 0});
			lp=new Button();
			lp.Text="Add Frames";
			dataGridView.Controls.Add(lp);
			lp.Click+=new EventHandler(framesButton_Click);

			init=false;
			// Clearing init and calling the handler places the button over the cell at column 1,
			// row 3.
			DataGridView_ColumnWidthChanged (null, null); 


		}
		void framesButton_Click(object sender, EventArgs e)
		{
			AnimationFrameForm dialog = new AnimationFrameForm(animationFrames, data.ID);
			if(dialog.ShowDialog()==DialogResult.OK)
			{
				// The old frame rows are removed from the table only when the dialog is accepted.
				foreach(AnimationFrame f in animationFrames)
					f.Remove();

				animationFrames = dialog.GetFrames();
			}
			dialog.Dispose();
		}

		public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			if(!init)
			{
				lp.Location = dataGridView.GetCellDisplayRectangle(1, 3 ,false).Location;
				lp.Size = dataGridView.GetCellDisplayRectangle(1, 3, false).Size;
			}
		}
		
		public override void Paint(Graphics g)
		{
			base.Paint (g);

			int cur_time=Environment.TickCount;

			if(currentFrame<animationFrames.Count)
			{
				AnimationFrame af=(AnimationFrame)animationFrames[currentFrame];
				// A frame with Time 0 or less stays shown indefinitely. Otherwise, once Time ticks
				// have passed (Time 100, last 5000, now 5101), the animation jumps to NextFrame.
				// If that index is out of range, the old frame is painted this time and nothing is
				// painted on later calls.
				if(af.Time>0 && last_time + af.Time < cur_time)
				{
					currentFrame = af.NextFrame; 
					last_time = cur_time;

					if(currentFrame<animationFrames.Count)
						af=(AnimationFrame)animationFrames[currentFrame];
				}	
				af.Paint(g);
			}
		}


	}
}
