/*
 * Represents one connection between two IOPins inside a Macro and draws it as an orthogonal route
 * of six points, with an arrowhead at the destination. The constructor orders the pins so that
 * from is the driving side. GiveNames then copies the source's signal name and value down to the
 * destination, recursively through macro pins, and registers the link in both pins'
 * ConnectionList. Update computes the route and the per-segment drag cursors from pin positions
 * and orientations; Paint draws the stored route, and the static PaintEdit computes and draws a
 * preview without storing anything. IsSelected records the hit segment that Move then drags, while
 * SerializeConnection and DeserializeConnection convert to and from SerializedConnection, with
 * SetCursors rebuilding the cursors after loading.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PrivoMex
{
    public class Link
    {
        /// <summary>
        /// After the constructor's swap, from is the pin whose name and value are copied into to.
        /// </summary>
        public IOPin from, to;
        bool isSelected;
        int priority;
        public Macro ParentMacro;
        /// <summary>
        /// Six route points: [0] and [5] are the pin positions, and [1] and [4] are the ends of
        /// 15-pixel stubs out of the pins, or a copy of the pin point when a stub is collapsed. [2]
        /// and [3] bound the middle segment. Segment i runs from point i to point i+1.
        /// </summary>
        Point[] LinesPoints;
        /// <summary>
        /// Drag cursor for segments 1 to 3, stored at index segment-1; Move lets a segment be
        /// dragged only when its entry is SizeWE or SizeNS, so Default or an unfilled entry marks a
        /// fixed segment.
        /// </summary>
        Cursor[] cursors;
        /// <summary>
        /// Segment index found by the last IsSelected call, or -1 when it missed; Move reads it.
        /// </summary>
        int line_ind;

        /// <summary>
        /// Serialized form, reused and overwritten by each SerializeConnection call.
        /// </summary>
        SerializedConnection scon;

        /// <summary>
        /// Leaves from, to, ParentMacro and scon unset; CopyInstance and DeserializeConnection fill
        /// them in afterwards.
        /// </summary>
        public Link()
        {
            isSelected = false;
            line_ind = -1;
            LinesPoints = new Point[6];
            cursors = new Cursor[3];
        }

        public Link(IOPin f, IOPin t,Macro p,int prior)
        {
            scon = new SerializedConnection();
            from = f;
            to = t;
            isSelected = false;
            ParentMacro = p;
            line_ind = -1;

            // Swap so that from is the source. An input pin (DI or AI) is a destination unless
            // expanded, and an output pin (DO or AO) acts as a destination when expanded, so in
            // either case the roles flip. For example, a link given a plain DI pin first and a DO
            // pin second is stored with the DO pin in from.
            if ((from.IOType == IOType.DI || from.IOType == IOType.AI) && !from.isExpanded)
            {
                IOPin tmp = from;
                from = to;
                to = tmp;
            }
            else if ((from.IOType == IOType.DO || from.IOType == IOType.AO) && from.isExpanded)
            {
                IOPin tmp = from;
                from = to;
                to = tmp;
            }

            // Must follow the swap, since it copies from's name into to; it also adds this link to
            // both pins' ConnectionList, so callers of this constructor must not add it again.
            GiveNames();
            Priority = prior;

            // Route points stay at the origin until Update fills them.
            LinesPoints = new Point[6];
            cursors = new Cursor[3];
        }

        /// <summary>
        /// Builds a link between the given pins that reuses this link's route and takes the given
        /// priority, without swapping pins, renaming or setting ParentMacro; it registers itself in
        /// the pins' lists directly. Its cursors array is allocated but not filled, so Move does
        /// nothing on the copy until Update or SetCursors runs.
        /// </summary>
        public Link CopyInstance(IOPin f, IOPin t, int prior)
        {
            Link newlink = new Link();
            newlink.scon = new SerializedConnection();
            newlink.from = f;
            newlink.to = t;
            newlink.from.ConnectionList.Add(newlink);
            newlink.to.ConnectionList.Add(newlink);
            newlink.Priority = prior;
            for (int i = 0; i < LinesPoints.Length; i++)
            {
                // The copy gets its own array of point values, so dragging or translating one link
                // leaves the other's route unchanged.
                newlink.LinesPoints[i] = new Point(LinesPoints[i].X, LinesPoints[i].Y);
            }
            return newlink;
        }

        /// <summary>
        /// Precondition: from and to are set and already ordered as source and destination.
        /// </summary>
        public void GiveNames()
        {
            bool need_set_name = true;
            // For an expanded macro pin, a new name is generated only if at least one of its
            // existing links is outside the owning Macro's ConnectionsList; with no links, or with
            // only internal ones, the pin keeps whatever name it has.
            if (from.isMacroPin && from.isExpanded)
            {
                need_set_name = false;
                foreach (Link con in from.ConnectionList)
                {
                    if (!((Macro)from.ParentObject).ConnectionsList.Contains(con))
                    {
                        need_set_name = true;
                        break;
                    }
                }
            }
            // A source that already has a name keeps it, so several destinations of one source end
            // up sharing that name.
            if (from.Name == "" && need_set_name)
            {
                from.GiveName();
            }
            // The destination's previous name is released before it is overwritten.
            if (to.Name != "")
                Common.RemoveName(to.Name);
            to.SetName(from.Name);
            to.SetValue(from.GetValue());
            // Carries the new name onward when the destination is a macro pin that feeds further
            // links.
            setNameRec(to);
            
            from.ConnectionList.Add(this);
            to.ConnectionList.Add(this);
        }

        /// <summary>
        /// Walks downstream through macro pins only. For each link on the pin where the pin is the
        /// source side, that link's destination takes the pin's name and value and is visited in
        /// turn. The link whose to is the pin itself is skipped, so the link that fed the pin is
        /// not revisited.
        /// </summary>
        private void setNameRec(IOPin to)
        {
            if (to.isMacroPin == true)
            {
                foreach (Link link in to.ConnectionList)
                {
                    if (link.to == to)
                        continue;
                    link.to.SetName(link.from.Name);
                    link.to.SetValue(link.from.GetValue());
                    setNameRec(link.to);
                }
            }
        }

        public void Paint(Graphics g)
        {
            Pen p = new Pen(Configuration.ConnectionLineColor, Configuration.ConnectionLineSize);
            SolidBrush b = new SolidBrush(Configuration.ConnectionLineColor);
            // Selected links use the selection color and width instead of the normal ones.
            if (isSelected)
            {
                p = new Pen(Configuration.SelectedConnectionLineColor, Configuration.SelectedConnectionLineSize);
                b = new SolidBrush(Configuration.SelectedConnectionLineColor);
            }

            // When the destination stub is collapsed ([4] equals [5]), the last segment has no
            // length, so the arrow direction is taken from the segment before it and only five
            // points are drawn.
            bool endAsIs = true;
            Point end1, end2;
            if (LinesPoints[LinesPoints.Length - 2].X != LinesPoints[LinesPoints.Length - 1].X ||
                LinesPoints[LinesPoints.Length - 2].Y != LinesPoints[LinesPoints.Length - 1].Y)
            {
                end1 = LinesPoints[LinesPoints.Length - 2];
                end2 = LinesPoints[LinesPoints.Length - 1];
            }
            else
            {
                end1 = LinesPoints[LinesPoints.Length - 3];
                end2 = LinesPoints[LinesPoints.Length - 2];
                endAsIs = false;
            }
            Point temp = new Point(end2.X, end2.Y);
            // Arrowhead size grows with pen width. With width 2 the arrow is 8 pixels long and 2 *
            // (8 / 2 + 1) = 10 pixels wide.
            int arrow_size = (int)(6 + p.Width);
            // The arrow points along the final segment, and temp, the line's end, is pulled back
            // by arrow_size so the line stops at the arrow's base. If end1 equals end2, no branch
            // runs and no arrowhead is drawn.
            if (end1.X < end2.X)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X - arrow_size, end2.Y - arrow_size / 2 - 1),
                    new Point(end2.X, end2.Y), new Point(end2.X - arrow_size, end2.Y + arrow_size / 2 + 1)});
                temp.X -= arrow_size;
            }
            else if (end1.X > end2.X)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X + arrow_size, end2.Y - arrow_size / 2 - 1),
                    new Point(end2.X + arrow_size, end2.Y + arrow_size / 2 + 1), new Point(end2.X, end2.Y)});
                temp.X += arrow_size;
            }
            else if (end1.Y > end2.Y)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X - arrow_size / 2 - 1, end2.Y + arrow_size),
                    new Point(end2.X + arrow_size / 2 + 1, end2.Y + arrow_size), new Point(end2.X, end2.Y)});
                temp.Y += arrow_size;
            }
            else if (end1.Y < end2.Y)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X - arrow_size / 2 - 1, end2.Y - arrow_size),
                    new Point(end2.X, end2.Y), new Point(end2.X + arrow_size / 2 + 1, end2.Y - arrow_size)});
                temp.Y -= arrow_size;
            }

            // In the normal case point [5] is replaced by temp; in the collapsed case [4] is
            // replaced by temp and [5] is left out.
            if (endAsIs)
                g.DrawLines(p, new Point[] {LinesPoints[0], LinesPoints[1], LinesPoints[2],
                LinesPoints[3], LinesPoints[LinesPoints.Length - 2],temp});
            else
                g.DrawLines(p, new Point[] {LinesPoints[0], LinesPoints[1], LinesPoints[2],
                LinesPoints[3], temp});

            // The priority label sits at the middle of the segment from [2] to [3]. For a
            // horizontal segment from (100, 50) to (160, 50) it is drawn at x = 100 + (60 - 10) /
            // 2 = 125 and y = 50 - 13 = 37. For a vertical one it is drawn 4 pixels right of the
            // segment and centered vertically the same way.
            if (Configuration.ShowConnectionPriority)
            {
                if (LinesPoints[LinesPoints.Length - 3].Y == LinesPoints[LinesPoints.Length - 4].Y)
                    g.DrawString(priority.ToString(), Common.ScaledFont[8], b,
                        LinesPoints[LinesPoints.Length - 4].X + ((LinesPoints[LinesPoints.Length - 3].X -
                        LinesPoints[LinesPoints.Length - 4].X - 10) / 2), LinesPoints[LinesPoints.Length - 4].Y - 13);                
                else
                    g.DrawString(priority.ToString(), Common.ScaledFont[8], b,
                        LinesPoints[LinesPoints.Length - 4].X+4, LinesPoints[LinesPoints.Length - 4].Y +
                        ((LinesPoints[LinesPoints.Length - 3].Y - LinesPoints[LinesPoints.Length - 4].Y - 13) / 2));
            }
        }

        /// <summary>
        /// Draws, as a preview, the route a new link between the two pins would take, without
        /// creating or storing anything. Returns false and draws nothing when
        /// Common.CheckConnection rejects the pair. The routing repeats Update's rules on a local
        /// array but skips the cursor setup and the temporary expansion toggle that Update applies
        /// when the parent macro is collapsed.
        /// </summary>
        public static bool PaintEdit(Graphics g, IOPin from, IOPin to)
        {
            // first check pins
            if (!Common.CheckConnection(from, to))
                return false;

            // check in/out/expand
            if ((from.IOType == IOType.DI || from.IOType == IOType.AI) && !from.isExpanded)
            {
                IOPin tmp = from;
                from = to;
                to = tmp;
            }
            else if ((from.IOType == IOType.DO || from.IOType == IOType.AO) && from.isExpanded)
            {
                IOPin tmp = from;
                from = to;
                to = tmp;
            }

            Point[] lp = new Point[6];
            Point p1 = from.GlobalPoint;
            Point p2 = to.GlobalPoint;
            lp[0] = p1;
            lp[lp.Length - 1] = p2;
            PinOrient ppo1 = from.orient;
            PinOrient ppo2 = to.orient;
            // An expanded pin is treated as facing the other way: adding 2 modulo 4 moves to the
            // PinOrient two steps away, which the later (ppo1 + 2) % 4 == ppo2 test also treats as
            // opposite.
            if (from.isExpanded == true)
                ppo1 = (PinOrient)(((int)ppo1 + 2) % 4);
            if (to.isExpanded == true)
                ppo2 = (PinOrient)(((int)ppo2 + 2) % 4);
            // Move 15 pixels out of each pin, in the direction it faces, to get the stub ends.
            switch (ppo1)
            {
                case PinOrient.Bottom:
                    p1.Y += 15;
                    break;
                case PinOrient.Top:
                    p1.Y -= 15;
                    break;
                case PinOrient.Right:
                    p1.X += 15;
                    break;
                case PinOrient.Left:
                    p1.X -= 15;
                    break;
            }
            lp[1] = p1;
            switch (ppo2)
            {
                case PinOrient.Bottom:
                    p2.Y += 15;
                    break;
                case PinOrient.Top:
                    p2.Y -= 15;
                    break;
                case PinOrient.Right:
                    p2.X += 15;
                    break;
                case PinOrient.Left:
                    p2.X -= 15;
                    break;
            }
            lp[lp.Length - 2] = p2;

            Point p, np;
            // Same case analysis as Update, producing the same shapes, without setting cursors.
            if (((int)ppo1 + 2) % 4 == (int)ppo2)
            {
                if ((ppo1 == PinOrient.Right && p1.X <= p2.X) || (ppo1 == PinOrient.Left && p1.X >= p2.X))
                {
                    p = new Point((p1.X + p2.X) / 2, p1.Y);
                    np = new Point((p1.X + p2.X) / 2, p2.Y);
                    lp[1] = lp[0];
                    lp[lp.Length - 2] = lp[lp.Length - 1];
                }
                else
                {
                    p = new Point(p1.X, (p1.Y + p2.Y) / 2);
                    np = new Point(p2.X, (p1.Y + p2.Y) / 2);
                }
            }
            else
            {
                if (ppo1 == ppo2 && (ppo1 == PinOrient.Left || ppo1 == PinOrient.Right))
                {
                    int x;
                    if (ppo1 == PinOrient.Right)
                    {
                        if (p1.X > p2.X)
                            x = p1.X;
                        else
                            x = p2.X;
                    }
                    else
                    {
                        if (p1.X < p2.X)
                            x = p1.X;
                        else
                            x = p2.X;
                    }
                    p = new Point(x, p1.Y);
                    np = new Point(p.X, p2.Y);
                    lp[1] = lp[0];
                    lp[lp.Length - 2] = lp[lp.Length - 1];
                }
                else if (ppo1 == ppo2 && ppo1 == PinOrient.Bottom)
                {
                    if ((p1.X < p2.X && p1.Y > p2.Y) || (p1.X > p2.X && p1.Y > p2.Y))
                    {
                        p = new Point(p1.X, p1.Y);
                        np = new Point(p2.X, p1.Y);
                    }
                    else
                    {
                        p = new Point(p1.X, p2.Y);
                        np = new Point(p2.X, p2.Y);
                    }
                    lp[1] = lp[0];
                    lp[lp.Length - 2] = lp[lp.Length - 1];
                }
                else
                {
                    int x;
                    if ((ppo1 == PinOrient.Right && p1.X > p2.X) || (ppo1 == PinOrient.Left && p1.X < p2.X))
                    {
                        x = p1.X;
                        lp[1] = lp[0];
                    }
                    else if ((ppo2 == PinOrient.Right && p2.X > p1.X) || (ppo2 == PinOrient.Left && p2.X < p1.X))
                    {
                        x = p2.X;
                        lp[lp.Length - 2] = lp[lp.Length - 1];
                    }
                    else if (ppo1 == PinOrient.Right || ppo1 == PinOrient.Left)
                    {
                        x = (p1.X + p2.X) / 2;
                        lp[1] = lp[0];
                    }
                    else
                    {
                        x = (p1.X + p2.X) / 2;
                        lp[lp.Length - 2] = lp[lp.Length - 1];
                    }
                    p = new Point(x, p1.Y);
                    np = new Point(x, p2.Y);
                }
            }
            lp[2] = p;
            lp[3] = np;

            // The preview uses the current-connection color at the selected line width; the
            // arrowhead and end handling match Paint.
            Pen pen = new Pen(Configuration.CurrentConnectionLineColor, Configuration.SelectedConnectionLineSize);
            SolidBrush b = new SolidBrush(Configuration.CurrentConnectionLineColor);
            bool endAsIs = true;
            Point end1, end2;
            if (lp[lp.Length - 2].X != lp[lp.Length - 1].X ||
                lp[lp.Length - 2].Y != lp[lp.Length - 1].Y)
            {
                end1 = lp[lp.Length - 2];
                end2 = lp[lp.Length - 1];
            }
            else
            {
                end1 = lp[lp.Length - 3];
                end2 = lp[lp.Length - 2];
                endAsIs = false;
            }
            Point temp = new Point(end2.X, end2.Y);
            int arrow_size = (int)(6 + pen.Width);
            if (end1.X < end2.X)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X - arrow_size, end2.Y - arrow_size / 2 - 1),
                    new Point(end2.X, end2.Y), new Point(end2.X - arrow_size, end2.Y + arrow_size / 2 + 1)});
                temp.X -= arrow_size;
            }
            else if (end1.X > end2.X)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X + arrow_size, end2.Y - arrow_size / 2 - 1),
                    new Point(end2.X + arrow_size, end2.Y + arrow_size / 2 + 1), new Point(end2.X, end2.Y)});
                temp.X += arrow_size;
            }
            else if (end1.Y > end2.Y)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X - arrow_size / 2 - 1, end2.Y + arrow_size),
                    new Point(end2.X + arrow_size / 2 + 1, end2.Y + arrow_size), new Point(end2.X, end2.Y)});
                temp.Y += arrow_size;
            }
            else if (end1.Y < end2.Y)
            {
                g.FillPolygon(b, new Point[] {new Point(end2.X - arrow_size / 2 - 1, end2.Y - arrow_size),
                    new Point(end2.X, end2.Y), new Point(end2.X + arrow_size / 2 + 1, end2.Y - arrow_size)});
                temp.Y -= arrow_size;
            }

            if (endAsIs)
                g.DrawLines(pen, new Point[] {lp[0], lp[1], lp[2], lp[3], lp[lp.Length - 2],temp});
            else
                g.DrawLines(pen, new PointF[] {lp[0], lp[1], lp[2], lp[3], temp});

            return true;
        }

        /// <summary>
        /// Computes LinesPoints and cursors from the pins' current positions and orientations. When
        /// the parent macro is collapsed, one pin's isExpanded is flipped while routing, so that a
        /// macro boundary pin is routed as seen from outside; toN restores the flag at the end.
        /// </summary>
        public void Update()
        {
            IOPin toN = null;
            if (ParentMacro.isExpanded == false)
            {
                // With neither pin expanded, the macro's own O_list pin (when it is to) or I_list
                // pin (when it is from) is marked expanded; otherwise the expanded pin is marked
                // collapsed. At most one pin is changed.
                if (from.isExpanded == false && to.isExpanded == false)
                {
                    if (ParentMacro.O_list.Contains(to))
                    {
                        toN = to;
                        to.isExpanded = true;
                    }
                    else if (ParentMacro.I_list.Contains(from))
                    {
                        toN = from;
                        from.isExpanded = true;
                    }
                }
                else if (from.isExpanded == true)
                {
                    toN = from;
                    from.isExpanded = false;
                }
                else if (to.isExpanded == true)
                {
                    toN = to;
                    to.isExpanded = false;
                }
            }

            Point end1 = from.GlobalPoint;
            Point end2 = to.GlobalPoint;
            LinesPoints[0] = end1;
            LinesPoints[LinesPoints.Length - 1] = end2;
            PinOrient ppo1 = from.orient;
            PinOrient ppo2 = to.orient;
            if (from.isExpanded == true)
                ppo1 = (PinOrient)(((int)ppo1 + 2) % 4);
            if (to.isExpanded == true)
                ppo2 = (PinOrient)(((int)ppo2 + 2) % 4);
            switch (ppo1)
            {
                case PinOrient.Bottom:
                    end1.Y += 15;
                    break;
                case PinOrient.Top:
                    end1.Y -= 15;
                    break;
                case PinOrient.Right:
                    end1.X += 15;
                    break;
                case PinOrient.Left:
                    end1.X -= 15;
                    break;
            }
            LinesPoints[1] = end1;
            switch (ppo2)
            {
                case PinOrient.Bottom:
                    end2.Y += 15;
                    break;
                case PinOrient.Top:
                    end2.Y -= 15;
                    break;
                case PinOrient.Right:
                    end2.X += 15;
                    break;
                case PinOrient.Left:
                    end2.X -= 15;
                    break;
            }
            LinesPoints[LinesPoints.Length - 2] = end2;

            Point p, np;
            // The pins face each other, such as Right and Left.
            if (((int)ppo1 + 2) % 4 == (int)ppo2)
            {
                // The source stub points toward the destination: a Z shape whose vertical middle
                // segment sits halfway between the stub ends, with both stubs collapsed onto the
                // pins. Example: from at (100, 40) facing Right and to at (200, 90) facing Left
                // give stub ends (115, 40) and (185, 90), so the route is (100, 40), (150, 40),
                // (150, 90), (200, 90). Only the middle segment can be dragged, and only sideways.
                if ((ppo1 == PinOrient.Right && end1.X <= end2.X) || (ppo1 == PinOrient.Left && end1.X >= end2.X))
                {
                    p = new Point((end1.X + end2.X) / 2, end1.Y);
                    np = new Point((end1.X + end2.X) / 2, end2.Y);
                    LinesPoints[1] = LinesPoints[0];
                    LinesPoints[LinesPoints.Length - 2] = LinesPoints[LinesPoints.Length - 1];
                    cursors[0] = cursors[2] = Cursors.Default;
                    cursors[1] = Cursors.SizeWE;
                }
                else
                {
                    // The stubs point away from each other, so the route loops round. The
                    // horizontal middle segment lies halfway between the stub ends' y values and
                    // drags up and down, while the two vertical legs drag sideways.
                    p = new Point(end1.X, (end1.Y + end2.Y) / 2);
                    np = new Point(end2.X, (end1.Y + end2.Y) / 2);
                    cursors[0] = cursors[2] = Cursors.SizeWE;
                    cursors[1] = Cursors.SizeNS;
                }
            }
            else
            {
                // Both pins face the same side. The vertical segment goes at the outermost stub
                // end (largest x for Right, smallest for Left) so the route clears both pins, and
                // both stubs collapse.
                if (ppo1 == ppo2 && (ppo1 == PinOrient.Left || ppo1 == PinOrient.Right))
                {
                    int x;
                    if (ppo1 == PinOrient.Right)
                    {
                        if (end1.X > end2.X)
                            x = end1.X;
                        else
                            x = end2.X;
                    }
                    else
                    {
                        if (end1.X < end2.X)
                            x = end1.X;
                        else
                            x = end2.X;
                    }
                    p = new Point(x, end1.Y);
                    np = new Point(p.X, end2.Y);
                    LinesPoints[1] = LinesPoints[0];
                    LinesPoints[LinesPoints.Length - 2] = LinesPoints[LinesPoints.Length - 1];
                    cursors[0] = cursors[2] = Cursors.Default;
                    cursors[1] = Cursors.SizeWE;
                }
                else if (ppo1 == ppo2 && ppo1 == PinOrient.Bottom)
                {
                    // Both pins face Bottom. When from's stub y is larger and the xs differ, the
                    // horizontal run is at from's stub y; otherwise it is at to's stub y. The run
                    // can be dragged up and down.
                    if ((end1.X < end2.X && end1.Y > end2.Y) || (end1.X > end2.X && end1.Y > end2.Y))
                    {
                        p = new Point(end1.X, end1.Y);
                        np = new Point(end2.X, end1.Y);
                    }
                    else
                    {
                        p = new Point(end1.X, end2.Y);
                        np = new Point(end2.X, end2.Y);
                    }
                    LinesPoints[1] = LinesPoints[0];
                    LinesPoints[LinesPoints.Length - 2] = LinesPoints[LinesPoints.Length - 1];
                    cursors[0] = cursors[2] = Cursors.Default;
                    cursors[1] = Cursors.SizeNS;
                }
                else
                {
                    // All other combinations. The vertical segment goes at the source stub's x if
                    // that stub points toward the destination, else at the destination stub's x if
                    // that one points toward the source, else halfway between. One stub collapses,
                    // and the horizontal segment next to it is fixed; the vertical segment drags
                    // sideways and the other horizontal segment drags up and down.
                    int x = (end1.X + end2.X) / 2;
                    if ((ppo1 == PinOrient.Right && end1.X > end2.X) || (ppo1 == PinOrient.Left && end1.X < end2.X))
                    {
                        x = end1.X;
                        LinesPoints[1] = LinesPoints[0];
                        cursors[0] = Cursors.Default;
                        cursors[2] = Cursors.SizeNS;
                    }
                    else if ((ppo2 == PinOrient.Right && end2.X > end1.X) || (ppo2 == PinOrient.Left && end2.X < end1.X))
                    {
                        x = end2.X;
                        LinesPoints[LinesPoints.Length - 2] = LinesPoints[LinesPoints.Length - 1];
                        cursors[0] = Cursors.SizeNS;
                        cursors[2] = Cursors.Default;
                    }
                    else if (ppo1 == PinOrient.Right || ppo1 == PinOrient.Left)
                    {
                        LinesPoints[1] = LinesPoints[0];
                        cursors[0] = Cursors.Default;
                        cursors[2] = Cursors.SizeNS;
                    }
                    else
                    {
                        LinesPoints[LinesPoints.Length - 2] = LinesPoints[LinesPoints.Length - 1];
                        cursors[0] = Cursors.SizeNS;
                        cursors[2] = Cursors.Default;
                    }
                    p = new Point(x, end1.Y);
                    np = new Point(x, end2.Y);
                    cursors[1] = Cursors.SizeWE;
                }
            }
            LinesPoints[2] = p;
            LinesPoints[3] = np;
            // Restore the expansion flag changed at the start, so the pins' state is the same
            // after the call as before it.
            if (toN != null)
                toN.isExpanded = !toN.isExpanded;
        }

        /// <summary>
        /// Sets only the cursors, following Update's case analysis but reading the stored pin
        /// positions LinesPoints[0] and [5] rather than the stub ends. DeserializeConnection calls
        /// it because a loaded route is kept as stored rather than recomputed.
        /// </summary>
        public void SetCursors()
        {
            PinOrient ppo1 = from.orient;
            PinOrient ppo2 = to.orient;
            if (from.isExpanded == true)
                ppo1 = (PinOrient)(((int)ppo1 + 2) % 4);
            if (to.isExpanded == true)
                ppo2 = (PinOrient)(((int)ppo2 + 2) % 4);
            if (((int)ppo1 + 2) % 4 == (int)ppo2)
            {
                if ((ppo1 == PinOrient.Right && LinesPoints[0].X <= LinesPoints[LinesPoints.Length - 1].X) ||
                    (ppo1 == PinOrient.Left && LinesPoints[0].X >= LinesPoints[LinesPoints.Length - 1].X))
                {
                    cursors[0] = cursors[2] = Cursors.Default;
                    cursors[1] = Cursors.SizeWE;
                }
                else
                {
                    cursors[0] = cursors[2] = Cursors.SizeWE;
                    cursors[1] = Cursors.SizeNS;
                }
            }
            else
            {
                if (ppo1 == ppo2 && (ppo1 == PinOrient.Left || ppo1 == PinOrient.Right))
                {
                    cursors[0] = cursors[2] = Cursors.Default;
                    cursors[1] = Cursors.SizeWE;
                }
                else if (ppo1 == ppo2 && ppo1 == PinOrient.Bottom)
                {
                    cursors[0] = cursors[2] = Cursors.Default;
                    cursors[1] = Cursors.SizeNS;
                }
                else
                {
                    if ((ppo1 == PinOrient.Right && LinesPoints[0].X > LinesPoints[LinesPoints.Length - 1].X) ||
                        (ppo1 == PinOrient.Left && LinesPoints[0].X < LinesPoints[LinesPoints.Length - 1].X))
                    {
                        cursors[0] = Cursors.Default;
                        cursors[2] = Cursors.SizeNS;
                    }
                    else if ((ppo2 == PinOrient.Right && LinesPoints[LinesPoints.Length - 1].X > LinesPoints[0].X) ||
                        (ppo2 == PinOrient.Left && LinesPoints[LinesPoints.Length - 1].X < LinesPoints[0].X))
                    {
                        cursors[0] = Cursors.SizeNS;
                        cursors[2] = Cursors.Default;
                    }
                    else if (ppo1 == PinOrient.Right || ppo1 == PinOrient.Left)
                    {
                        cursors[0] = Cursors.Default;
                        cursors[2] = Cursors.SizeNS;
                    }
                    else
                    {
                        cursors[0] = Cursors.SizeNS;
                        cursors[2] = Cursors.Default;
                    }
                    cursors[1] = Cursors.SizeWE;
                }
            }
        }

        /// <summary>
        /// On a hit, makes this the macro's only selected connection, marks it and its pins
        /// selected, and refreshes the macro's properties. line_ind keeps the hit segment for Move;
        /// a miss resets it to -1 and leaves the selection alone.
        /// </summary>
        public bool IsSelected(int x, int y, int range)
        {
            line_ind = isSelect(x, y, range);
            if (line_ind >= 0)
            {
                ParentMacro.UnselectAll();
                ParentMacro.SelectedConnection.Add(this);
                SelectOn();
                ParentMacro.SetProperties();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the first segment, checked in order 0 to 4, whose box contains the
        /// point, or -1. A zero-length segment, such as a collapsed stub, goes through the vertical
        /// branch and becomes a square of side 2 * range around its point. Example: with range 3, a
        /// segment from (100, 40) to (150, 40) is hit when 97 &lt; x &lt; 153 and 37 &lt; y &lt;
        /// 43, bounds excluded.
        /// </summary>
        private int isSelect(int x, int y, int range)
        {
            // The hit box is the segment widened by range on every side. When a segment runs
            // toward decreasing coordinates, the else-if tests widen it from the opposite
            // ends.
            for (int i = 0; i < LinesPoints.Length - 1; i++)
            {
                if (LinesPoints[i].X == LinesPoints[i + 1].X)
                {
                    if (x > (LinesPoints[i].X - range) && x < (LinesPoints[i].X + range))
                    {
                        if (LinesPoints[i].Y < LinesPoints[i + 1].Y)
                        {
                            if (y > (LinesPoints[i].Y - range) && y < (LinesPoints[i + 1].Y + range))
                                return i;
                        }
                        else if (y < (LinesPoints[i].Y + range) && y > (LinesPoints[i + 1].Y - range))
                            return i;
                    }
                }
                else
                {
                    if (y > (LinesPoints[i].Y - range) && y < (LinesPoints[i].Y + range))
                    {
                        if (LinesPoints[i].X < LinesPoints[i + 1].X)
                        {
                            if (x > (LinesPoints[i].X - range) && x < (LinesPoints[i + 1].X + range))
                                return i;
                        }
                        else if (x < (LinesPoints[i].X + range) && x > (LinesPoints[i + 1].X - range))
                            return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Drags the selected segment to the mouse; only segments 1 to 3 qualify, so the pin stubs
        /// never move. For SizeWE both endpoints' x become x, and for SizeNS both y become y, so
        /// the neighbouring segments stay horizontal or vertical. Example: line_ind 2 with
        /// cursors[1] SizeWE and x 130 sets LinesPoints[2].X and [3].X to 130. Returns the cursor
        /// to show, which is Default when nothing moved.
        /// </summary>
        public Cursor Move(int x, int y)
        {
            if (line_ind > 0 && line_ind < LinesPoints.Length - 2)
            {
                if (cursors[line_ind - 1] == Cursors.SizeWE)
                {
                    LinesPoints[line_ind].X = x;
                    LinesPoints[line_ind + 1].X = x;
                    return Cursors.SizeWE;
                }
                else if (cursors[line_ind - 1] == Cursors.SizeNS)
                {
                    LinesPoints[line_ind].Y = y;
                    LinesPoints[line_ind + 1].Y = y;
                    return Cursors.SizeNS;
                }
            }
            return Cursors.Default;
        }

        /// <summary>
        /// Shifts the whole stored route by the offset without rerouting; the cursors stay valid
        /// because every segment keeps its direction.
        /// </summary>
        public void Translate(int dX, int dY)
        {
            for (int i = 0; i < LinesPoints.Length; i++)
            {
                LinesPoints[i].X += dX;
                LinesPoints[i].Y += dY;
            }
        }

        /// <summary>
        /// Clears the selection flag on the link and on both its pins.
        /// </summary>
        public void SelectOff()
        {
            from.isSelected = false;
            to.isSelected = false;
            isSelected = false;
        }

        /// <summary>
        /// Marks the link and both pins selected; Paint then draws the link in the selection color.
        /// </summary>
        public void SelectOn()
        {
            from.isSelected = true;
            to.isSelected = true;
            isSelected = true;
        }

        /// <summary>
        /// Unregisters the link from both pins and clears names that no longer have a source.
        /// </summary>
        public void Delete()
        {
            from.ConnectionList.Remove(this);
            // The source's name is released only when nothing is left on the pin: either an
            // expanded macro pin whose parent is not the project, or a VarValue pin, and in both
            // cases with no links remaining.
            if ((from.isMacroPin && from.isExpanded && from.ConnectionList.Count == 0 &&
                from.ParentObject.ObjType != ObjectType.Project) ||
                (from.ParentObject.ObjType == ObjectType.VarValue && from.ConnectionList.Count == 0))
            {
                Common.RemoveName(from.Name);
                from.SetName("");
            }
            to.ConnectionList.Remove(this);
            // A macro pin that is in its parent's O_list gets a name from Common.NextName, seeded
            // with the IONames entry for its IOType; any other macro pin is left unnamed.
            // setNameRec then pushes the change downstream. A destination that is not a macro pin
            // is simply cleared.
            if (to.isMacroPin == true)
            {
                if (to.ParentObject.O_list.Contains(to))
                    to.SetName(Common.NextName(IOConst.IONames[(int)to.IOType]));
                else
                    to.SetName("");
                setNameRec(to);
            }
            else
                to.SetName("");
        }

        // accessors
        public int Priority
        {
            get { return priority; }
            // No validation is done; any int is stored, including negatives.
            set
            {
                priority = value;
            }
        }

        // serialization and deserialization
        public SerializedConnection SerializeConnection()
        {
            // Writes into the shared scon, so every call returns the same object, overwritten with
            // current data. The pins are referenced through their siopin objects, and the points
            // are stored as PointF.
            scon.from = from.siopin;
            scon.to = to.siopin;
            for (int i = 0; i < LinesPoints.Length; i++)
                scon.LinesPoints[i] = new PointF(LinesPoints[i].X, LinesPoints[i].Y);
            scon.isVirtual = false;
            scon.priority = priority;
            if (ParentMacro != null)
                scon.ParentMacro = ParentMacro.smac;
            else
                scon.ParentMacro = null;
            return scon;
        }

        /// <summary>
        /// Rebuilds the link from a SerializedConnection and adds it to both pins' ConnectionList.
        /// </summary>
        public void DeserializeConnection(SerializedConnection sc, Macro m, bool create)
        {
            scon = sc;
            ParentMacro = m;
            // A serialized pin's Parent points at its live IOPin. When Parent is still null, a new
            // IOPin is created and attached before DeserializeIOPin runs, so later links that load
            // the same serialized pin reuse it. The owner passed on is the serialized owner's
            // ParentMacro.Parent, or null when either of those is missing.
            if (scon.from.Parent == null)
            {
                IOPin from_new = new IOPin();
                scon.from.Parent = from_new;
                if (scon.from.ParentObject == null || scon.from.ParentObject.ParentMacro == null)
                    from_new.DeserializeIOPin(scon.from, null, create);
                else
                    from_new.DeserializeIOPin(scon.from, (Object)scon.from.ParentObject.ParentMacro.Parent, create);
            }
            from = (IOPin)scon.from.Parent;
            from.ConnectionList.Add(this);
            if (scon.to.Parent == null)
            {
                IOPin to_new = new IOPin();
                scon.to.Parent = to_new;
                if (scon.to.ParentObject.ParentMacro == null)
                    to_new.DeserializeIOPin(scon.to, null, create);
                else
                    to_new.DeserializeIOPin(scon.to, (Object)scon.to.ParentObject.ParentMacro.Parent, create);
            }
            to = (IOPin)scon.to.Parent;
            to.ConnectionList.Add(this);

            // Coordinates are truncated from float to int, and a new six-point array replaces
            // whatever the link held.
            LinesPoints = new Point[6];
            for (int i = 0; i < LinesPoints.Length; i++)
                LinesPoints[i] = new Point((int)scon.LinesPoints[i].X, (int)scon.LinesPoints[i].Y);

            Priority = scon.priority;

            // Restores the drag cursors, because the loaded route is kept as stored and Update is
            // not called.
            SetCursors();
        }
    }
}
