/*
 * Holds a library DataRow and an object kind, picks the node's icon and caption from that kind,
 * and builds an object from the row on request. The constructor takes the caption from the row's
 * label, but the And, Or, Description and Alarm kinds replace it with a fixed caption. GetObject
 * creates a Sizable, Basic or Macro under the given parent macro.
 */
using System.Data;
using System.Windows.Forms;
using PrivoMex.XML;

namespace PrivoMex
{
    public class TreeNodeCtrl : TreeNode
    {
        private DataRow data;
        private ObjectType type;

        public TreeNodeCtrl(DataRow dr, ObjectType t)
        {
            data = dr;
            type = t;
            // dr may be null, so only the fixed-caption kinds below get text in that case.
            if (dr != null)
            {
                Text = dr["label"].ToString();
            }

            // Any kind not listed keeps icon 0, and the selected icon is set to match so selecting
            // the node does not change its picture.
            ImageIndex = 0;
            switch (type)
            {
                case ObjectType.And:
                    ImageIndex = 9;
                    Text = "And";
                    break;
                case ObjectType.Or:
                    ImageIndex = 10;
                    Text = "Or";
                    break;
                case ObjectType.Description:
                    ImageIndex = 12;
                    Text = "Description";
                    break;
                case ObjectType.Alarm:
                    ImageIndex = 11;
                    Text = "Alarm";
                    break;
                case ObjectType.Basic:
                    ImageIndex = 5;
                    break;
                case ObjectType.Macro:
                    ImageIndex = 6;
                    break;
            }
            SelectedImageIndex = ImageIndex;
        }

        public Basic GetObject(int NoI, Macro pm)
        {
            switch (type)
            {
                case ObjectType.And:
                    return new Sizable(NoI, type, "AND", "Logical and.", pm);
                case ObjectType.Or:
                    return new Sizable(NoI, type, "OR", "Logical or.", pm);
                case ObjectType.Basic:
                    return new Basic((ObjectsLibrary.BasicRow)data, type, pm);
                // Every kind other than And, Or and Basic reaches this branch, so data must be a
                // MacroRow here.
                default:
                    Macro pm2 = new Macro((ObjectsLibrary.MacroRow)data, pm);
                    // Callers must handle the null result.
                    if (pm2.ExpandedRealWidth < 0)
                        return null;	// Something went wrong.
                    // Setting the kind after construction lets a Description or Alarm node keep
                    // its own kind.
                    pm2.ObjType = type;
                    return pm2;
            }
        }


        public int GetId()
        {
            // Throws if data is null or the id column does not parse as an integer.
            return int.Parse(data["id"].ToString());
        }

        public string GetName()
        {
            return data["name"].ToString();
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
            // Only the row's label changes; the node's own Text is left as it was.
            data["label"] = t;
        }
    }
}
