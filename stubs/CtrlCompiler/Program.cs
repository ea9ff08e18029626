// STAND-IN: CtrlCompiler stands in for the controller's own C compiler, the host program that
// PrivoMex's Compile runs on the project.c it writes to get the program image (project.bin)
// that ApplicationUploader sends. It is not a compiler: it checks nothing and packs the source
// it is given, byte for byte, into the image. The optimization option (-O2 with PrivoMex's
// Code optimalization, -O0 without) is accepted and reported, and changes nothing.
using System;
using System.IO;

namespace CtrlCompiler
{
    public class Program
    {
        public static int Main(string[] args)
        {
            string level = "-O0", image = null, source = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("-O"))
                    level = args[i];
                else if (args[i] == "-o" && i + 1 < args.Length)
                    image = args[++i];
                else
                    source = args[i];
            }
            if (image == null || source == null)
            {
                Console.Error.WriteLine("use: CtrlCompiler.exe [-O0|-O2] -o IMAGE SOURCE");
                return 1;
            }
            try
            {
                byte[] b = File.ReadAllBytes(source);
                File.WriteAllBytes(image, b);
                Console.WriteLine("CtrlCompiler (stand-in, " + level + "): " + source + " packed into " + image + ", " + b.Length + " bytes");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("CtrlCompiler: " + ex.Message);
                return 1;
            }
        }
    }
}
