/*
 * A tree node that carries a TreeNodeItemType alongside its displayed name, set when constructed
 * and changeable through Type.
 */
using System;
using System.Windows.Forms;

namespace PrivoMex
{    
    public class TreeNodeMainPage : TreeNode
    {
        private TreeNodeItemType type;

        public TreeNodeMainPage(string name, TreeNodeItemType t)
            : base(name)
        {
            this.type = t;
        }

        public TreeNodeItemType Type
        {
            get { return type; }
            set { type = value; }
        }        
    }
}
