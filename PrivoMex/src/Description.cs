/*
 * Declares a diagram object of kind ObjectType.Description that passes its owning Macro to the
 * base Object constructor; its three mouse handlers have empty bodies.
 */
using System;
using System.Windows.Forms;

namespace PrivoMex
{
    class Description : Object
    {
        public Description(Macro pm)
            : base(ObjectType.Description, pm)
        {

        }

        protected void Description_MouseMove(object sender, MouseEventArgs e)
        {

        }

        protected void Description_MouseDown(object sender, MouseEventArgs e)
        {

        }

        protected void Description_MouseUp(object sender, MouseEventArgs e)
        {

        }
    }
}
