using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Build.Utils;
using Xunit;

namespace Tests
{
    public class ILRipperTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ripper-" + Guid.NewGuid().ToString("N"));
        private readonly string _source;

        public ILRipperTests()
        {
            Directory.CreateDirectory(_folder);
            _source = Path.Combine(_folder, "Drarenor.Utils.dll");
            File.Copy(typeof(Drarenor.Utils.XmlSerializationUtility).Assembly.Location, _source);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Runs ILRipper.exe as its users do, with the ildasm and ilasm stand-ins of stubs/ on PATH.
        /// </summary>
        private static string Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ILRipper.exe");
            var stubs = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(stubs, "stubs")))
                stubs = Path.GetDirectoryName(stubs.TrimEnd(Path.DirectorySeparatorChar));
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(x => "\"" + x + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["PATH"] = Path.Combine(stubs, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void OneArgumentWritesAnAssemblyWithEmptiedMethodsAndASecondRunSeesNoChange()
        {
            var output = Run(_source);

            var ripped = Path.Combine(_folder, "Drarenor.Utils_i.dll");
            Assert.Contains("Success: " + ripped + " Created", output);
            var type = Assembly.Load(File.ReadAllBytes(ripped)).GetType("Drarenor.Utils.XmlSerializationUtility");
            var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
            Assert.Equal(5, methods.Length);
            Assert.All(methods, x => Assert.Equal(new byte[] { 0x2A }, x.GetMethodBody().GetILAsByteArray()));

            Assert.Contains("Success: No source change", Run(_source));
        }

        [Fact]
        public void OneArgumentLeavesAFolderNamedAfterTheSourceAsItIs()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_folder, "Drarenor.Utils")).FullName;
            var source = Path.Combine(folder, "Drarenor.Utils.dll");
            File.Copy(_source, source);

            Assert.Contains("Created", Run(source));
            Assert.True(File.Exists(Path.Combine(folder, "Drarenor.Utils_i.dll")));
        }

        [Fact]
        public void AFolderDestinationKeepsTheSourceName()
        {
            var destination = Path.Combine(_folder, "out") + Path.DirectorySeparatorChar;

            var output = Run(_source, destination);

            Assert.Contains("Created", output);
            Assert.True(File.Exists(Path.Combine(destination, "Drarenor.Utils.dll")));
        }

        [Fact]
        public void AMissingSourceIsReportedAndNothingIsWritten()
        {
            var missing = Path.Combine(_folder, "Missing.dll");

            var output = Run(missing);

            Assert.Contains("Error: " + missing + " File not found.", output);
            Assert.Equal(new[] { _source }, Directory.GetFiles(_folder));
        }

        private class Ripper : ILRipper
        {
            public string[] Rip(params string[] lines)
            {
                var il = Path.GetTempFileName();
                var ripped = il + ".ilripped";
                File.WriteAllText(il, string.Join("\n", lines));
                RipOutILCode(il, ripped);
                var result = File.ReadAllText(ripped).Split('\n');
                File.Delete(il);
                File.Delete(ripped);
                return result;
            }
        }

        [Fact]
        public void RipOutILCodeRewritesHeadersAndClearsFieldsBodiesAndNativeParts()
        {
            var lines = new Ripper().Rip(
                ".subsystem 0x0002",
                ".corflags 0x00000009",
                ".class public auto ansi C extends [mscorlib]System.Object",
                "{",
                ".custom instance void [mscorlib]System.ObsoleteAttribute::.ctor() = ( 01 00 00 00 )",
                ".field public int32 x",
                ".method public static pinvokeimpl(\"k.dll\" winapi) void P() cil managed preservesig",
                "{",
                "}",
                ".method public instance void M() cil managed",
                "{",
                "  .maxstack 8",
                "  ldc.i4.1",
                "  pop",
                "  ret",
                "} // end of method C::M",
                "}",
                ".data cil I_1 = int32(1)",
                ".data D_2 = bytearray (01 02)",
                ".class public D");

            Assert.Equal(new[]
            {
                ".subsystem 0x0003       // WINDOWS_CUI",
                ".corflags 0x00000001    //  ILONLY",
                ".class public auto ansi C extends [mscorlib]System.Object",
                "{",
                "", "",
                "", "", "",
                ".method public instance void M() cil managed",
                "{",
                "", "", "", "",
                "} // end of method C::M",
                "}",
                ".data cil I_1 = int32(1)",
                "", ""
            }, lines);
        }
    }
}
