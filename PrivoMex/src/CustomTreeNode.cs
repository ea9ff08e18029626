/*
 * A tree node that holds a data row and an object kind, sets its caption and icon from that kind,
 * and later builds the matching diagram object from the row through GetObject. The row's "label"
 * gives the caption for Basic and Macro nodes.
 */
using System;
using System.Windows.Forms;
using System.Data;
namespace PrivoMex
{
	public class CustomTreeNode:TreeNode
	{
		private DataRow data;
		private ObjectType type;
		public CustomTreeNode( DataRow dr, ObjectType t):base()
		{
			data=dr;
			type=t;
			if(dr!=null)
			{
				Text=dr["label"].ToString();
			}
			// Kinds not listed below keep icon 0. The selected icon always copies the normal one.
			ImageIndex=0;
			switch(type)
			{
				// And, Or, Description and Alarm nodes replace the row label with a fixed caption.
				case(ObjectType.And):
					ImageIndex=9;
					Text="And";					
					break;
				case(ObjectType.Or):
					ImageIndex=10;
					Text="Or";
					break;
				case(ObjectType.Description):
					ImageIndex=12;
					Text="Description";
					break;
				case(ObjectType.Alarm):
					ImageIndex=11;
					Text="Alarm";
					break;
				case(ObjectType.Basic):
					ImageIndex=5;
					break;
				case(ObjectType.Macro):
					ImageIndex=6;
					break;
			}
			SelectedImageIndex=ImageIndex;
		}
		public Basic GetObject(int NoI, Macro pm, float s)
		{
			Sizable temp;
			switch(type)
			{
				case(ObjectType.And):								
					temp=new Sizable(NoI,type,"AND","Logical and.",pm,s);
					return (Basic)temp;
				case(ObjectType.Or):
					temp=new Sizable(NoI,type,"OR","Logical or.",pm,s);
					return (Basic)temp;
				case(ObjectType.Basic):
					Basic o=new Basic((DataRow)((XML.ObjectsLibrary.BasicRow)data),type,pm,s);
					return o;
				// Every kind other than And, Or and Basic is built from a macro row, so the stored
				// row must be one. A macro whose scale comes out at zero or below yields null.
				// Otherwise it takes on this node's kind.
				default:
					Macro m=new Macro((XML.ObjectsLibrary.MacroRow)data,pm,s);
					if(m.scale<=0)
					{						
						return null;
					}
					m.ObjType=this.type;
					return m;
			}
		}
		public int GetId()
		{
			// Throws if the node has no row or its "id" value is not an integer.
			return Int32.Parse(data["id"].ToString());
		}

		public DataRow GetData()
		{
			return data;
		}

		public ObjectType GetObjectType()
		{
			return type;
		}

		public void SetLabel(string t)
		{
			data["label"]=t;
		}
	}
}
