/*
 * Holds program-wide static state and helpers: pools of names and integer ids that the rest of the
 * program draws from and returns to, a rule for whether two pins may be linked, cached scaled
 * fonts, and conversions between packed integer values and display text. Each pool is a static
 * ArrayList: Next* methods allocate from it, Add* methods record an id without making a duplicate,
 * and Remove* methods free it. SetupMax must run before NextRegisterId or NextRegisterRank,
 * because both compare against its limits, and until then those limits are zero, so both return
 * -1. FormatValue and DeformatValue convert in opposite directions between a raw int and text for
 * each ValFormat.
 */
using System;

using System.Collections.Generic;

using System.Collections;


using System.Drawing;

namespace PrivoMex

{
    public class Common
    {
        /// <summary>
        /// Imports the Win32 DestroyWindow function so a window can be destroyed by its raw handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "DestroyWindow")]
        public static extern bool DestroyWindow(IntPtr hWnd);

        /// <summary>
        /// Names already taken, so that names handed out through NextName stay unique for as long
        /// as the pool is not cleared.
        /// </summary>
        static ArrayList NameList = new ArrayList();
        /// <summary>
        /// Register ids in use; NextRegisterId takes the current count as the next id, so this pool
        /// is filled densely from zero.
        /// </summary>
        static ArrayList RegisterIds = new ArrayList();
        /// <summary>
        /// Calendar ranks in use, allocated by count in the same way as register ids.
        /// </summary>
        static ArrayList RegisterRanks = new ArrayList();
        /// <summary>
        /// Object ids in use; NextObjectsId searches upward from a requested starting value.
        /// </summary>
        static ArrayList ObjectsIds = new ArrayList();
        /// <summary>
        /// Register UIDs in use, filled lowest-free-first by NextRegisterUId.
        /// </summary>
        static ArrayList RegisterUIds = new ArrayList();
        /// <summary>
        /// Page UIDs in use, filled lowest-free-first by NextPageUId.
        /// </summary>
        static ArrayList PageUIds = new ArrayList();

        public static ArrayList AlarmsNames = new ArrayList();



        /// <summary>
        /// Decides whether a link may join two pins. The rule rejects pins on the same object,
        /// input to input, output to output, and digital to analog in either direction, and then
        /// requires the target to be free.
        /// </summary>
        public static bool CheckConnection(IOPin from, IOPin to)
        {
            IOType from_type = from.IOType;
            IOType to_type = to.IOType;
            // For an expanded pin, a type at or above DO moves down two places in IOType and any
            // other type moves up two, so the pin is judged as that other type.
            if (from.isExpanded)
                if (from_type >= IOType.DO)
                    from_type = from_type - 2;
                else
                    from_type = from_type + 2;
            if (to.isExpanded)
                if (to_type >= IOType.DO)
                    to_type = to_type - 2;
                else
                    to_type = to_type + 2;
            if (from.ParentObject == to.ParentObject)
                return false;
            // Two inputs, or two outputs, can never be joined.
            if (from_type == IOType.DI || from_type == IOType.AI)
                if (to_type == IOType.DI || to_type == IOType.AI)
                    return false;
            if (from_type == IOType.DO || from_type == IOType.AO)
                if (to_type == IOType.DO || to_type == IOType.AO)
                    return false;

            // Normalise so that from is the output side: if from is an input, the pins and their
            // adjusted types swap. Dragging from a DI pin to a DO pin is then checked as DO to DI.
            if (from_type == IOType.DI || from_type == IOType.AI)
            {
                IOPin temp = from;
                from = to;
                to = temp;
                IOType temp_type = from_type;
                from_type = to_type;
                to_type = temp_type;
            }
            // A digital output may not feed an analog input, and an analog output may not feed a
            // digital input.
            if (from_type == IOType.DO && to_type == IOType.AI)
                return false;
            if (from_type == IOType.AO && to_type == IOType.DI)
                return false;

            // A macro pin may carry several links, but none already on the same side of the macro
            // boundary. For an unexpanded pin, any existing link outside the macro's own
            // ConnectionsList blocks the new one; for an expanded pin, any link inside that list
            // blocks it. The cast requires the pin's parent to be a Macro.
            if (to.isMacroPin)
                foreach (Link link in to.ConnectionList)
                    if ((!to.isExpanded && !((Macro)to.ParentObject).ConnectionsList.Contains(link))
                        || (to.isExpanded && ((Macro)to.ParentObject).ConnectionsList.Contains(link)))
                        return false;

            // An ordinary input accepts only one incoming link.
            if (!to.isMacroPin)
                if (to.ConnectionList.Count > 0)
                    return false;

            return true;
        }

        /// <summary>
        /// Empties the name, register id, rank, object id, register UID and alarm name lists so ids
        /// can be handed out again from zero; the limits from SetupMax and the fonts are kept.
        /// </summary>
        public static void ClearAll()
        {
            NameList.Clear();
            RegisterIds.Clear();
            RegisterRanks.Clear();
            ObjectsIds.Clear();
            RegisterUIds.Clear();
            AlarmsNames.Clear();
        }

        static int MaxRegsIds;
        static int MaxCalRanks;

        /// <summary>
        /// Sets the ceilings checked by NextRegisterId (maxVars) and NextRegisterRank (maxCal).
        /// </summary>
        public static void SetupMax(int maxVars, int maxCal)
        {
            MaxRegsIds = maxVars;
            MaxCalRanks = maxCal;
        }

        public static Font[] ScaledBoldFont;
        public static Font[] ScaledItalicFont;
        public static Font[] ScaledFont;

        /// <summary>
        /// Builds three arrays of 36 fonts indexed by point size. Index 0 stays null because sizes
        /// run from 1 to 35, so callers must index with a size in that range.
        /// </summary>
        public static void CreateFonts()
        {
            ScaledBoldFont = new Font[36];
            ScaledItalicFont = new Font[36];
            ScaledFont = new Font[36];

            for (int i = 1; i < 36; i++)
            {
                ScaledBoldFont[i] = new Font("Microsoft Sans Serif", i, FontStyle.Bold);
                ScaledItalicFont[i] = new Font("Microsoft Sans Serif", i, FontStyle.Italic);
                ScaledFont[i] = new Font("Microsoft Sans Serif", i);
            }
        }

        /// <summary>
        /// Appends the smallest counter that gives an unused name and reserves the result. With
        /// "Var0" and "Var1" taken, NextName("Var") returns "Var2". A counter is appended even when
        /// n itself is free.
        /// </summary>
        public static string NextName(string n)
        {
            int cnt = 0;
            while (CheckName(n + cnt.ToString()))
                cnt++;
            NameList.Add((n + cnt.ToString()));
            return n + cnt.ToString();
        }

        public static void AddName(string s)
        {
            if (!NameList.Contains(s))
                NameList.Add(s);
        }

        public static bool CheckName(string s)
        {
            return NameList.Contains(s);
        }

        public static void RemoveName(string s)
        {
            NameList.Remove(s);
        }

        /// <summary>
        /// Uses the current count as the new id, so with ids 0 to 4 taken the next id is 5. Returns
        /// -1 once the count reaches the limit set by SetupMax.
        /// </summary>
        public static int NextRegisterId()
        {
            int regCnt = CountRegisterIds();
            if (regCnt >= MaxRegsIds)
                return -1;
            RegisterIds.Add(regCnt);
            return regCnt;
        }

        /// <summary>
        /// ArrayList.Remove drops the first match and does nothing if the id is absent.
        /// </summary>
        public static void RemoveRegisterId(int i)
        {
            RegisterIds.Remove(i);
        }

        public static void AddRegisterId(int i)
        {
            if (!RegisterIds.Contains(i))
                RegisterIds.Add(i);
        }

        public static int CountRegisterIds()
        {
            return RegisterIds.Count;
        }

        /// <summary>
        /// Returns the lowest non-negative id not in the pool and reserves it. The bound Count+2
        /// always leaves room, because n distinct ids cannot fill 0..n: with {0,1,3} the result is
        /// 2, and with {0,1,2} it is 3.
        /// </summary>
        public static int NextRegisterUId()
        {
            int i = 0;
            for (; i < RegisterUIds.Count + 2; i++)
                if (!RegisterUIds.Contains(i))
                {
                    RegisterUIds.Add(i);
                    break;
                }
            return i;
        }

        public static void RemoveRegisterUId(int i)
        {
            RegisterUIds.Remove(i);
        }

        public static void AddRegisterUId(int i)
        {
            if (!RegisterUIds.Contains(i))
                RegisterUIds.Add(i);
        }

        public static bool ContainRegisterUId(int i)
        {
            return RegisterUIds.Contains(i);
        }

        /// <summary>
        /// Uses the same lowest-free allocation as NextRegisterUId, applied to page ids.
        /// </summary>
        public static int NextPageUId()
        {
            int i = 0;
            for (; i < PageUIds.Count + 2; i++)
                if (!PageUIds.Contains(i))
                {
                    PageUIds.Add(i);
                    break;
                }
            return i;
        }

        public static void RemovePageUId(int i)
        {
            PageUIds.Remove(i);
        }

        public static void AddPageUId(int i)
        {
            if (!PageUIds.Contains(i))
                PageUIds.Add(i);
        }

        public static bool ContainPageUId(int i)
        {
            return PageUIds.Contains(i);
        }

        /// <summary>
        /// Works like NextRegisterId: the next rank is the current count, or -1 once MaxCalRanks is
        /// reached.
        /// </summary>
        public static int NextRegisterRank()
        {
            int cnt =  CountRegisterRank();
            if (cnt >= MaxCalRanks)
                return -1;
            RegisterRanks.Add(cnt);
            return cnt;
        }

        public static void RemoveRegisterRank(int i)
        {
            RegisterRanks.Remove(i);
        }

        public static void AddRegisterRank(int i)
        {
            if (!RegisterRanks.Contains(i))
                RegisterRanks.Add(i);
        }

        public static int CountRegisterRank()
        {
            return RegisterRanks.Count;
        }

        /// <summary>
        /// Starts at n and steps past every id already used, rescanning after each step, then
        /// reserves the result. With {5,6} used, NextObjectsId(5) returns 7 and NextObjectsId(2)
        /// returns 2.
        /// </summary>
        public static int NextObjectsId(int n)
        {
            int nn = n;
            while (true)
            {
                bool ok = true;
                foreach (int i in ObjectsIds)
                    if (i == nn)
                    {
                        nn++;
                        ok = false;
                        break;
                    }
                if (ok)
                    break;
            }
            ObjectsIds.Add(nn);
            return nn;
        }

        public static void RemoveObjectsId(int i)
        {
            ObjectsIds.Remove(i);
        }

        public static void AddObjectsId(int i)
        {
            if (!ObjectsIds.Contains(i))
                ObjectsIds.Add(i);
        }

        public static bool CheckObjectsId(int i)
        {
            return ObjectsIds.Contains(i);
        }

        /// <summary>
        /// Packs hours, minutes and seconds into the top three bytes and leaves the low byte zero;
        /// 12:30:15 gives 0x0C1E0F00.
        /// </summary>
        public static int Conv2Time(int hh, int mm, int ss)
        {
            return (hh << 24) | (mm << 16) | (ss << 8);
        }

        /// <summary>
        /// Puts the day in bits 8-15, the month in 16-23 and the year in 24-31, a field order
        /// different from Conv2Time. 25-12-23 gives 0x170C1900.
        /// </summary>
        public static int Conv2Date(int DD, int MM, int YY)
        {
            return (DD << 8) | (MM << 16) | (YY << 24);
        }

        /// <summary>
        /// Reads the Conv2Time layout; any field outside clock range comes back as 0 instead of
        /// failing.
        /// </summary>
        public static void ConvFromTime(int Time, ref int hh, ref int mm, ref int ss)
        {
            hh = (Time >> 24) & 255;
            if (hh > 23) hh = 0;
            mm = (Time >> 16) & 255;
            if (mm > 59) mm = 0;
            ss = (Time >> 8) & 255;
            if (ss > 59) ss = 0;
        }

        /// <summary>
        /// The day is masked to five bits and the month to four, so higher bits are dropped. A day
        /// of 0, or a month outside 1 to 12, becomes 1. The year byte is returned unchanged.
        /// </summary>
        public static void ConvFromDate(int Date, ref int DD, ref int MM, ref int YY)
        {
            DD = (Date >> 8) & 31;
            if (DD > 31 || DD < 1) DD = 1;
            MM = (Date >> 16) & 15;
            if (MM > 12 || MM < 1) MM = 1;
            YY = (Date >> 24) & 255;
        }

        /// <summary>
        /// Turns a raw int into display text for the chosen format; any exception leaves "N/A".
        /// </summary>
        public static string FormatValue(int val, ValFormat format)
        {
            string inval = "N/A";
            try
            {
                switch (format)
                {
                    case ValFormat.Fixed:
                        {
                            // Fixed values carry eight fractional bits: 640 shows as "2.5" and 1
                            // as "0.004".
                            inval = ((float)val / (float)256).ToString("0.###");
                            break;
                        }
                    case ValFormat.Hex:
                        {
                            inval = val.ToString("X8");
                            // Strips leading zero byte pairs but keeps at least two digits: 255
                            // shows as "FF", 0 as "00" and 4096 as "1000".
                            while (inval.Length > 2 && inval.Substring(0, 2) == "00")
                                inval = inval.Substring(2);
                            break;
                        }
                    case ValFormat.Decimal:
                    case ValFormat.Digital:
                        {
                            inval = val.ToString();
                            break;
                        }
                    case ValFormat.Date:
                        {
                            int DD = 0, MM = 0, YY = 0;
                            ConvFromDate(val, ref DD, ref MM, ref YY);
                            // The stored year is an offset from 2000.
                            YY += 2000;
                            DateTime dt;
                            // If the day does not exist in that month, it is pulled back until
                            // DateTime accepts it: 31-04 becomes 30-04, and 31-02-23 goes to 30,
                            // then 29, then 28.
                            try { dt = new DateTime(YY, MM, DD); }
                            catch (System.Exception) { if (MM == 2 && DD > 30) DD = 30; DD--; try { dt = new DateTime(YY, MM, DD); } catch (System.Exception) { DD--; dt = new DateTime(YY, MM, DD); } }
                            // Writes the dash-separated two-digit-year form that DeformatValue
                            // splits on '-'.
                            inval = dt.ToString("dd-MM-yy");
                            break;
                        }
                    case ValFormat.Time:
                        {
                            int hh = 0, mm = 0, ss = 0;
                            ConvFromTime(val, ref hh, ref mm, ref ss);
                            DateTime dt = new DateTime(1, 1, 1, hh, mm, ss);
                            // The dot before the seconds matches the ':' and then '.' split in
                            // DeformatValue.
                            inval = dt.ToString("HH:mm.ss");
                            break;
                        }
                }
            }
            catch (System.Exception) { }
            return inval;
        }

        /// <summary>
        /// Parses text for a ValFormat back into the raw int, the reverse of FormatValue. Commas
        /// count as decimal points, and any parse failure becomes a single exception with a
        /// user-facing message.
        /// </summary>
        public static int DeformatValue(string text, ValFormat vf)
        {
            double res = 0.0;
            text = text.Replace(",", ".");
            try
            {
                switch (vf)
                {
                    case ValFormat.Hex:
                        {
                            res = int.Parse(text, System.Globalization.NumberStyles.HexNumber);
                            break;
                        }
                    case ValFormat.Date:
                        {
                            string[] array = text.Split(new char[] { '-' });
                            if (array.Length < 3)
                                throw new System.Exception();
                            res = Common.Conv2Date(int.Parse(array[0]), int.Parse(array[1]), int.Parse(array[2]));
                            break;
                        }
                    case ValFormat.Time:
                        {
                            string[] array = text.Split(new char[] { ':' });
                            if (array.Length < 2)
                                throw new System.Exception();
                            string[] array2 = array[1].Split(new char[] { '.' });
                            if (array2.Length < 2)
                                throw new System.Exception();
                            res = Common.Conv2Time(int.Parse(array[0]), int.Parse(array2[0]), int.Parse(array2[1]));
                            break;
                        }
                    default:
                        {
                            // Decimal, Digital and Fixed are parsed as en-US doubles, so the dot
                            // is the decimal separator whatever the machine's culture.
                            res = System.Double.Parse(text, new System.Globalization.CultureInfo("en-US"));
                            break;
                        }
                }
            }
            catch (System.Exception)
            {
                throw new Exception("Value should be a proper type numerical expression and can't be empty.");
            }
            int ret = 0;
            // For Fixed, the integer part is multiplied by 256 and the rounded fraction in 256ths
            // is added: "2.5" gives 2*256+128 = 640, which FormatValue shows as "2.5" again.
            if (vf == ValFormat.Fixed)
                ret = (int)res * 256 + (int)System.Math.Round((res - (int)res) * 256);
            else
                ret = (int)res;

            // Digital turns any non-zero value into 1.
            if (vf == ValFormat.Digital && ret != 0)
                ret = 1;

            return ret;
        }

        /// <summary>
        /// Redraws the image into a new bitmap of exactly the requested size, which the caller then
        /// owns. SourceCopy writes pixels, including alpha, without blending, and the TileFlipXY
        /// wrap mode samples mirrored pixels beyond the edges so borders do not fade during bicubic
        /// scaling.
        /// </summary>
        public static System.Drawing.Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
        {
            var destRect = new System.Drawing.Rectangle(0, 0, width, height);
            var destImage = new System.Drawing.Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
    }
}
