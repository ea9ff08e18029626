using System.Reflection;

// The version Help > About shows and Check for update compares with the newest one.
[assembly: AssemblyTitle("Privomex")]
[assembly: AssemblyProduct("Privomex")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
