/*
 * Wraps one row of the shared static frame table together with a bitmap loaded from the project
 * folder, so an animation can position, time and paint each frame. Clear must run before either
 * constructor, because both reach the static table. The first constructor creates and adds a new
 * row. The second adopts a row that already exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using PrivoMex.XML;

namespace PrivoMex
{
	internal class AnimationFrame
	{
		static public CtrlMain.AnimationFrameDataTable AnimationFrameTable;
		protected CtrlMain.AnimationFrameRow data;
		Bitmap image;

		static public void Clear()
		{
			AnimationFrameTable = new CtrlMain.AnimationFrameDataTable();
		}

		public AnimationFrame(short x, short y, string name, short time, int next_frame, int parent_id)
		{
			data = AnimationFrameTable.NewAnimationFrameRow();
			data.X=x; 
			data.Y=y; 
			data.Name=name; 
			data.Time=time; 
			data.NextFrame=next_frame;
			data.Parent_ID=parent_id;
			AnimationFrameTable.AddAnimationFrameRow(data);

			try
			{
				// The bitmap is copied and the file-backed one is disposed, which releases the
				// file that Bitmap(string) keeps open. If loading fails, image stays null, so
				// Paint draws nothing and Bound has zero size.
				Bitmap tbm=new Bitmap(Project.ProjectFolder+data.Name);
				image=new Bitmap(tbm); 
				tbm.Dispose();
			}
			catch(Exception)
			{
				image=null;
			}
		}

		public AnimationFrame(CtrlMain.AnimationFrameRow ar)
		{
			data = ar; 
			try
			{
				Bitmap tbm=new Bitmap(Project.ProjectFolder+data.Name);
				image=new Bitmap(tbm); 
				tbm.Dispose();
			}
			catch(Exception)
			{
				image=null;
			}
		}

		public short X
		{
			get{ return data.X;}
			set{ data.X=value;}
		}
		public short Y
		{
			get{ return data.Y;}
			set{ data.Y=value;}
		}
		public Rectangle Bound
		{
			get
			{
				if(image==null)
					return new Rectangle(data.X, data.Y, 0, 0);
				return new Rectangle(data.X, data.Y, image.Width, image.Height);
			}
		}
		public string Name
		{
			get{return data.Name;}
			set{data.Name=value;}
		}
		public short Time
		{
			get{return data.Time;}
			set{data.Time=value;}
		}

		public int NextFrame
		{
			get{ return data.NextFrame;}		
		}

		public void Remove()
		{
			AnimationFrameTable.RemoveAnimationFrameRow(data);
		}

		public void Paint(Graphics g)
		{
			if(image!=null)
				g.DrawImage(image, X, Y);

		}


	}
}
