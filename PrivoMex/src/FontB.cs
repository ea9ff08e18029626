/*
 * Loads a bitmap font file whole into memory and renders strings from it, scaled down by an
 * integer factor. The file begins with 256 six-byte entries, one per byte code, each holding a
 * little-endian offset into the glyph data after the table plus a width byte and a height byte. An
 * offset of all ones means the code has no glyph. String2Bytes turns text with backslash escapes
 * into byte codes, getSign decodes and downsamples one glyph into a Bitmap, and DrawString places
 * glyphs left to right. GetWidth and GetHeight compute the same scaled sizes without decoding.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace PrivoMex
{
    public class FontB
    {
        /// <summary>
        /// The whole file: the table is read from byte 0 and glyph data from byte 1536 (256 times
        /// 6) onward.
        /// </summary>
        byte[] font;
        public FontB()
        {
            try
            {
                // Read failures propagate to the caller, so a constructed instance always has the
                // file contents loaded.
                FileStream fs = new FileStream(Configuration.Path + "fontB.bin", FileMode.Open);
                font = new byte[fs.Length];
                fs.Read(font, 0, (int)fs.Length);
                fs.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Decodes a glyph row by row. Each stored byte holds two 4-bit intensities, low nibble
        /// first, and a byte of 0 or 0xFF is followed by a count of how many times to repeat it.
        /// For every output row, size source rows are decoded and each size-by-size block is
        /// averaged into one pixel taken from colorTab. size must be 1 to 5, since there are five
        /// row buffers, and a source row must fit in 128 entries.
        /// </summary>
        private Bitmap getSign(byte code, byte size, Color[] colorTab)
        {
            Bitmap b;
            UInt32 found = (UInt32)code * 6;
            UInt32 off = (font[found] | ((UInt32)font[found + 1]) << 8 | ((UInt32)font[found + 2]) << 16 | ((UInt32)font[found + 3]) << 24);
            if (off == UInt32.MaxValue)
                return null;
            int t_w = font[found + 4];
            byte t_h = font[found + 5];
            // Integer division drops leftover source pixels: a 13-wide glyph at size 2 gives 6
            // output columns.
            int w = t_w / (int)size;
            int h = t_h / (int)size;
            found = (UInt32)(0x100 * 6 + off);
            b = new Bitmap(w, h);
            byte[][] partSign = new byte[5][];
            for (int k = 0; k < 5; k++)
                partSign[k] = new byte[128];
            for (int i = 0; i < h; i++)
            {
                // Collect n lines and then convert them
                for (int l = 0; l < size; l++)
                {
                    for (int j = 0; j < t_w; )
                    {
                        byte c = font[found++];
                        // Each byte, plain or repeated, fills two source entries, so j advances in
                        // steps of two.
                        byte rl = 1;
                        if (c == 0 || c == 0xFF)
                        {
                            rl = font[found++];
                        }
                        while (rl > 0)
                        {
                            partSign[l][j++] = (byte)(c & 0x0F);
                            partSign[l][j++] = (byte)(c >> 4);
                            rl--;
                        }
                    }
                }
                //Convert n Lines
                ushort n = (ushort)(size * size);
                for (int j = 0; j < w; j++)
                {
                    ushort corr = (ushort)(j * size);
                    ushort avgInt = 0;
                    for (int k = 0; k < size; k++)
                    {
                        for (int m = 0; m < size; m++)
                        {
                            // Sums size times size intensities of 0 to 15. With size 2 and values
                            // 15, 15, 0 and 2, the sum 32 divided by 4 picks colorTab[8].
                            avgInt += partSign[k][corr + m];
                        }
                    }
                    avgInt /= n;
                    b.SetPixel(j, i, colorTab[avgInt]);
                }
            }
            return b;
        }

        /// <summary>
        /// Decodes the same way as the other overload, but with six row buffers, so size may be 1
        /// to 6. The averaged intensity becomes the alpha of fc instead of selecting a blended
        /// color.
        /// </summary>
        private Bitmap getSign(byte code, byte size, Color fc)
        {
            Bitmap b;
            UInt32 found = (UInt32)code * 6;
            UInt32 off = (font[found] | ((UInt32)font[found + 1]) << 8 | ((UInt32)font[found + 2]) << 16 | ((UInt32)font[found + 3]) << 24);
            if (off == UInt32.MaxValue)
                return null;
            int t_w = font[found + 4];
            byte t_h = font[found + 5];
            int w = t_w / (int)size;
            int h = t_h / (int)size;
            found = (UInt32)(0x100 * 6 + off);
            b = new Bitmap(w, h);
            byte[][] partSign = new byte[6][];
            for (int k = 0; k < 6; k++)
                partSign[k] = new byte[128];
            for (int i = 0; i < h; i++)
            {
                // Collect n lines and then convert them
                for (int l = 0; l < size; l++)
                {
                    for (int j = 0; j < t_w; )
                    {
                        byte c = font[found++];
                        byte rl = 1;
                        if (c == 0 || c == 0xFF)
                        {
                            rl = font[found++];
                        }
                        while (rl > 0)
                        {
                            partSign[l][j++] = (byte)(c & 0x0F);
                            partSign[l][j++] = (byte)(c >> 4);
                            rl--;
                        }
                    }
                }
                //Convert n Lines
                ushort n = (ushort)(size * size);
                for (int j = 0; j < w; j++)
                {
                    ushort corr = (ushort)(j * size);
                    ushort avgInt = 0;
                    for (int k = 0; k < size; k++)
                    {
                        for (int m = 0; m < size; m++)
                        {
                            avgInt += partSign[k][corr + m];
                        }
                    }
                    avgInt /= n;
                    // Scales 0 to 15 up to 0 to 255: intensity 15 gives 255 and 8 gives 136, so
                    // what lies behind shows through in part.
                    avgInt = (ushort)(((float)avgInt) / 15.0f * 255.0f);
                    b.SetPixel(j, i, Color.FromArgb((int)avgInt, fc));
                }
            }
            return b;
        }

        /// <summary>
        /// Counts the output bytes in a first pass and fills them in a second, applying the same
        /// escape rules in both. A backslash, x and two hex digits give that byte, so "a\x41b"
        /// gives 0x61, 0x41, 0x62. A backslash before any other character gives that character's
        /// code, and a trailing backslash is dropped. If the two characters after x do not parse,
        /// the x becomes a space and the characters that follow are read as plain text. Every other
        /// character keeps only the low byte of its code.
        /// </summary>
        public static byte[] String2Bytes(string s)
        {
            int n = 0;
            byte[] a;
            for (int i = 0; i < s.Length; i++)
            {
                // Checking for code of sequence
                if (s[i] == '\\')
                {
                    i++; // Next char    
                    if (i >= s.Length) break;
                    if (s[i] == 'x')
                    {
                        try
                        {
                            byte.Parse(s.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber);
                            i += 2;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                n++;
            }
            a = new byte[n];
            n = 0;
            for (int i = 0; i < s.Length; i++)
            {
                // Checking for code of sequence
                char c = s[i];
                byte code = (byte)c;
                if (c == '\\')
                {
                    i++; // Next char    
                    if (i >= s.Length) break;
                    code = (byte)s[i];
                    if (s[i] == 'x')
                    {
                        try
                        {
                            code = byte.Parse(s.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber);
                            i += 2;
                        }
                        catch (Exception)
                        {
                            code = 32;
                        }
                    }
                }
                a[n++] = code;
            }
            return a;
        }

        /// <summary>
        /// Returns one scaled glyph blended onto bc, or null when the code has no glyph.
        /// </summary>
        public Bitmap GetSign(byte code, byte size, Color fc, Color bc)
        {
            // Builds a 16-step blend from bc toward fc, with each channel (fc * i + bc * (16 - i))
            // >> 4. With fc red 255 and bc red 0, step 8 gives 127 and step 15 gives 239, and step
            // 0 is exactly bc.
            Color[] colorTab = new Color[16];
            for (int i = 0; i < 16; i++)
                colorTab[i] = Color.FromArgb(
                    (fc.R * i + bc.R * (0x10 - i)) >> 4,
                    (fc.G * i + bc.G * (0x10 - i)) >> 4,
                    (fc.B * i + bc.B * (0x10 - i)) >> 4);

            return getSign(code, size, colorTab);
        }

        /// <summary>
        /// Draws opaque pixels blended onto bc, so each glyph's whole box replaces what was there
        /// before.
        /// </summary>
        public void DrawString(string text, int x, int y, byte fontSize,Color fc, Color bc, Graphics g)
        {
            if (text == null || text.Length == 0) return;
            byte[] xv = String2Bytes(text);
            Color[] clrPal = new Color[16];
            for (int i = 0; i < 16; i++)
                clrPal[i] = Color.FromArgb(
                    (fc.R * i + bc.R * (0x10 - i)) >> 4,
                    (fc.G * i + bc.G * (0x10 - i)) >> 4,
                    (fc.B * i + bc.B * (0x10 - i)) >> 4);
            // Glyphs with no entry are skipped without advancing x, and each drawn glyph moves x
            // on by its scaled width, the same sum GetWidth returns.
            for (int i = 0; i < xv.Length; i++)
            {
                Bitmap b = getSign(xv[i], fontSize, clrPal);
                if (b != null)
                {
                    g.DrawImageUnscaled(b, x, y);
                    x += b.Width;
                }
            }

            return;
        }

        /// <summary>
        /// Draws fc with per-pixel alpha, so whatever is already on the Graphics shows through
        /// around and partly inside the glyphs; size may go up to 6 here.
        /// </summary>
        public void DrawString(string text, int x, int y, byte fontSize, Color fc, Graphics g)
        {
            if (text == null || text.Length == 0) return;
            byte[] xv = String2Bytes(text);
            for (int i = 0; i < xv.Length; i++)
            {
                Bitmap b = getSign(xv[i], fontSize, fc);
                if (b != null)
                {
                    g.DrawImageUnscaled(b, x, y);
                    x += b.Width;
                }
            }

            return;
        }

        /// <summary>
        /// Adds each present glyph's stored width divided by size, the same integer division
        /// getSign uses, and returns 0 for a null string.
        /// </summary>
        public ushort GetWidth(string s, byte size)
        {
            if (s == null) return 0;
            byte[] xv = String2Bytes(s);
            ushort width = 0;
            for (int i = 0; i < xv.Length; i++)
            {
                UInt32 found = (UInt32)xv[i] * 6;
                UInt32 off = (font[found] | ((UInt32)font[found + 1]) << 8 | ((UInt32)font[found + 2]) << 16 | ((UInt32)font[found + 3]) << 24);
                if (off != UInt32.MaxValue)
                    width += (ushort)(font[found + 4] / (int)size);
            }
            return width;
        }

        /// <summary>
        /// Uses the stored height of the entry for code 0x52, divided by size, as the line height
        /// for all text.
        /// </summary>
        public byte GetHeight(byte size)
        {
            UInt32 found = 0x52 * 6;
            UInt32 off = (font[found] | ((UInt32)font[found + 1]) << 8 | ((UInt32)font[found + 2]) << 16 | ((UInt32)font[found + 3]) << 24);
            return (byte)(font[found + 5] / size);
        }
    }
}
