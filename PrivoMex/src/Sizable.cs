/*
 * Builds a block with a variable number of left-side digital inputs named argN and one right-side
 * output named res. Inputs can be added or the last one removed at runtime, and each change is
 * recorded in the main form's undo history. noIO[0] holds the input count and is kept in step with
 * I_list.
 */
namespace PrivoMex
{
    public class Sizable : Basic
    {
        public Sizable()
        {
        }

        public Sizable(int NoI, ObjectType t, string n, string d, Macro pm)
            : base(t, n, d, pm)
        {
            IOPin newIO;
            // Names run from 1 to NoI while indices run from 0, so NoI=3 gives arg1, arg2 and arg3
            // at indices 0, 1 and 2.
            for (int i = 1; i < NoI + 1; i++)
            {
                newIO = new IOPin(IOType.DI, i - 1, PinOrient.Left, "arg" + i.ToString(), "", "", this);
                this.I_list.Add(newIO);
            }
            this.noIO[0] = NoI;

            newIO = new IOPin(IOType.DO, 0, PinOrient.Right, "res", "Result of operation.", "", this);
            this.O_list.Add(newIO);
            noIO[2] = 1;
        }

        public void AddDI()
        {
            PinOrient o = PinOrient.Left;

            if (isMirrored)
            {
                o = PinOrient.Right;
            }
            // The current count becomes the new pin's index, so with 3 inputs the new pin gets
            // index 3 and the name arg4.
            IOPin newIO = new IOPin(IOType.DI, this.noIO[0], o, "arg" + (this.noIO[0] + 1).ToString(), "", "", this);
            this.I_list.Add(newIO);
            this.noIO[0]++;

            ParentMacro.mainForm.undo.Insert(this, newIO);
        }

        public void AddIO(IOPin iopin)
        {
            iopin.Add();
            this.noIO[0]++;

            this.ParentMacro.mainForm.undo.Insert(this, iopin);

            // The properties panel is refreshed only when it is showing this block.
            if ((this.ParentMacro.mainForm.PropertiesObject == this))
            {
                ParentMacro.mainForm.SetProperties(this, false);
            }
            ParentMacro.mainForm.panelMain.Invalidate();
        }

        public void RemoveDI()
        {
            if (noIO[0] > 0)
            {
                this.noIO[0]--;

                IOPin DI = null;
                // After the loop, DI holds the last digital input in I_list.
                foreach (IOPin io in I_list)
                {
                    if (io.IOType == IOType.DI)
                    {
                        DI = io;
                    }
                }

                // The pin's first link is logged for undo, deleted and dropped from the macro
                // before the pin's connection list is cleared.
                if (DI.ConnectionList.Count > 0)
                {
                    Link connection = (Link)DI.ConnectionList[0];
                    connection.ParentMacro.mainForm.undo.Delete(connection.ParentMacro, connection);
                    connection.Delete();
                    connection.ParentMacro.ConnectionsList.Remove(connection);
                    DI.ConnectionList.Clear();
                }

                ParentMacro.mainForm.undo.Delete(this, DI);
                DI.Remove();
            }
        }
    }
}
