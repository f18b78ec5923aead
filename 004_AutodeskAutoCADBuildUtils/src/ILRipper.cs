/*
 * Turns a compiled .NET assembly into a reference assembly that keeps its declarations but has no
 * method bodies. The three GenerateRippedAssembly overloads resolve paths and all end in the
 * four-argument one. That overload runs DumpIL (ildasm to IL text), then RipOutILCode (blanks
 * bodies and some directives), then EmitAssembly (ilasm back to a binary), then UpdateFileTimes.
 * It skips all of this when isUptodate finds that the output's write time already matches the
 * source's. Every intermediate file shares one temp base name; they are deleted on success unless
 * ILRIPDEBUG is set, and their paths are printed otherwise.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;

namespace Autodesk.AutoCAD.Build.Utils
{
     class ILRipper
    {

        private const int ERROR_FILE_NOT_FOUND = 2;
        /// <summary>
        /// Milliseconds given to WaitForExit, so each external tool gets 60,000 ms to finish before
        /// its ExitCode is read.
        /// </summary>
        const int oneminute = 1000 * 60;
        public bool GenerateRippedAssembly( string inputassemblyname )
        {
            // GetFullPath comes first so GetDirectoryName returns a real folder even for a bare
            // name like "accui.dll", which would otherwise give an empty directory.
            inputassemblyname = Path.GetFullPath( inputassemblyname );
            string filename = Path.GetFileNameWithoutExtension( inputassemblyname );
            // Only the file name takes the "_i"; C:\accui\accui.dll yields C:\accui\accui_i.dll.
            string oname = Path.Combine( Path.GetDirectoryName( inputassemblyname ), filename + "_i" + Path.GetExtension( inputassemblyname ) );

            // Splits both paths back into folder and file name; the four-argument overload
            // combines them again.
            return GenerateRippedAssembly( Path.GetDirectoryName( inputassemblyname ),
                    Path.GetFileName( inputassemblyname ),
                    Path.GetDirectoryName( oname ),
                    Path.GetFileName( oname ) );


        }
        /// <summary>
        /// Takes an explicit destination, which may name a file or a folder.
        /// </summary>
        public bool GenerateRippedAssembly( string inputassemblyname, string outputassemblyname )
        {
            inputassemblyname = Path.GetFullPath( inputassemblyname );
            outputassemblyname = Path.GetFullPath( outputassemblyname );

            // A trailing backslash, or the platform's own separator, marks a folder, so the
            // input's file name is appended and no "_i" suffix is added.
            if( outputassemblyname.EndsWith( "\\" ) || outputassemblyname.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
                outputassemblyname += Path.GetFileName( inputassemblyname );

            // The output folder is created before any tool runs; a failure here is reported and
            // stops the build with false.
            try {
            if (!Directory.Exists(Path.GetDirectoryName(outputassemblyname)))
                Directory.CreateDirectory(Path.GetDirectoryName(outputassemblyname));
            } catch(Exception exx) {
                Console.WriteLine("Fatal Error: {0}", exx.Message);
                return false;
            }

            return GenerateRippedAssembly( Path.GetDirectoryName( inputassemblyname ),
                    Path.GetFileName( inputassemblyname ),
                    Path.GetDirectoryName( outputassemblyname ),
                    Path.GetFileName( outputassemblyname ) );
        }

        /// <summary>
        /// Returns true when the output is already current or was built and stamped; false on a
        /// missing input, a tool failure or an exception.
        /// </summary>
        public bool GenerateRippedAssembly( string inpath, string infile, string outpath, string outfile )
        {


            string inputassemblyname = Path.Combine( inpath, infile );
            string outputassemblyname = Path.Combine( outpath, outfile );


            if( File.Exists( inputassemblyname ) )
            {
                // The source's times are captured before any work so they can be copied onto the
                // output at the end.
                FileInfo origFileInfo = new FileInfo( inputassemblyname );

                // The comparison ignores case, so "C:\A.dll" and "c:\a.dll" count as an in-place
                // overwrite; isUptodate returns false for equal paths, so an overwrite is always
                // rebuilt.
                if( String.Compare(inputassemblyname,outputassemblyname,true) == 0 )
                    Console.WriteLine( "Overwriting {0} with ripped version...", outputassemblyname );
                else
                    Console.WriteLine( "Writing Ripped version of {0} to {1}...", inputassemblyname,outputassemblyname );

                if( isUptodate(inputassemblyname,outputassemblyname) )
                {
                    Console.WriteLine( "Success: No source change" );
                    return true;
                }

                // GetTempFileName creates an empty file to reserve a unique name; deleting it and
                // changing extensions gives one family of names, e.g. tmp1A2.tmp yields tmp1A2.il,
                // .log, .ilripped, .res and tmp1A2.ilripped.log.
                string tempfile         = Path.GetTempFileName();
                File.Delete( tempfile );
                string logfile          = Path.ChangeExtension( tempfile, ".il" );
                string dasmlog          = Path.ChangeExtension( logfile, ".log" );
                string ripFilename      = Path.ChangeExtension( logfile, ".ilripped" );
                // ildasm writes its resource file beside the /OUT file with the same base name,
                // which is why this name is derived from logfile; EmitAssembly passes it only if
                // it exists.
                string resFilename      = Path.ChangeExtension( logfile, ".res" );
                string asmlog           = ripFilename + ".log";


                try
                {
                    if( DumpIL( inputassemblyname, logfile, dasmlog ) )
                    {
                        RipOutILCode( logfile, ripFilename );
                        // Short-circuit order means the file times are stamped only after ilasm
                        // succeeds; if stamping fails because the output is missing, the ILASM
                        // error message is still printed.
                        if( EmitAssembly( outputassemblyname, ripFilename, resFilename, asmlog ) && UpdateFileTimes( outputassemblyname, origFileInfo ) )
                        {
                            Console.WriteLine( "Success: {0} Created", outputassemblyname );
                            // Any value of ILRIPDEBUG keeps the intermediate files and prints
                            // their paths instead of deleting them.
                            if( Environment.GetEnvironmentVariable( "ILRIPDEBUG" ) == null )
                            {
                                File.Delete( ripFilename );
                                File.Delete( logfile );
                                File.Delete( asmlog );
                                File.Delete( dasmlog );
                                File.Delete( resFilename );
                            }
                            else
                            {
                                Console.WriteLine( "  IL          : {0}", logfile );
                                Console.WriteLine( "  IL (ripped) : {0}", ripFilename );
                                Console.WriteLine( "  IL resource : {0}", resFilename );
                                Console.WriteLine( "  ILASM log   : {0}", asmlog );
                            }
                            return true;
                        }
                        else
                        {
                            Console.WriteLine( "Error: ILASM returned an error. See {0}", asmlog );
                            Console.WriteLine( "  IL          : {0}", logfile );
                            Console.WriteLine( "  IL (ripped) : {0}", ripFilename );
                            Console.WriteLine( "  IL resource : {0}", resFilename );
                            Console.WriteLine( "  ILASM log   : {0}", asmlog );

                            return false;
                        }
                    }
                    else
                    {
                        Console.WriteLine( "Error: ILDASM returned an error. See {0}", dasmlog );
                        return false;
                    }
                }
                catch( Exception ex )
                {
                    // Any exception, such as an IO error while ripping, ends here; the temp files
                    // are left in place and their paths are printed.
                    Console.WriteLine( ex.Message );
                    Console.WriteLine( "  IL          : {0}", logfile );
                    Console.WriteLine( "  IL (ripped) : {0}", ripFilename );
                    Console.WriteLine( "  IL resource : {0}", resFilename );
                    Console.WriteLine( "  ILASM log   : {0}", asmlog );

                    return false;
                }
            }
            Console.WriteLine( "Error: {0} File not found.", inputassemblyname );

            return false;
        }

        /// <summary>
        /// Gives the output the source's creation and write times so isUptodate can later detect an
        /// unchanged source by a write-time match.
        /// </summary>
        public bool UpdateFileTimes(string destfn,FileInfo fileinf)
        {
            // Returns false rather than throwing when the destination is absent, which the build
            // path treats as a failure.
            if (!File.Exists(destfn))
                return false;

            File.SetCreationTime(destfn,fileinf.CreationTime);
            File.SetLastWriteTime(destfn,fileinf.LastWriteTime);

            return true;
        }
        
        /// <summary>
        /// Both files must exist; the copy itself is done by the FileInfo overload.
        /// </summary>
        public bool UpdateFileTimes( string originalfile, string destfile )
        {
            if( !File.Exists( originalfile ) )
                return false;

            if( !File.Exists( destfile ) )
                return false;

            FileInfo fileinf = new FileInfo( originalfile );
            UpdateFileTimes(destfile,fileinf);

            return true;
        }

        /// <summary>
        /// True only when both files exist, their paths differ ignoring case, and their write times
        /// agree.
        /// </summary>
        public bool isUptodate( string originalfile, string destfile )
        {
            if( !File.Exists( originalfile ) )
                return false;
            if( String.Compare(originalfile,destfile,true) == 0 )
                return false;
            if( !File.Exists( destfile ) )
                return false;


            FileInfo orgfile = new FileInfo( originalfile );
            // Example: write times of 1234567 and 1234569 ticks both divide to 123456 and count as
            // equal, while 1234570 gives 123457 and forces a rebuild.
            FileInfo tarfile = new FileInfo( destfile );


            // Compared to the microsecond, the finest time that Mono sets on Linux; Windows keeps
            // the exact copy, which still matches.
            return ( orgfile.LastWriteTime.Ticks / 10 == tarfile.LastWriteTime.Ticks / 10 );

        }

        /// <summary>
        /// Runs ilasm through the system search path. The output kind follows the extension: ".exe"
        /// in any case gives /EXE and anything else gives /DLL, so accui_i.dll gets /DLL.
        /// </summary>
        protected bool EmitAssembly( string outputAssemblyFileName, string ilcodefilename, string ilcoderesfile, string logfile )
        {

            ProcessStartInfo psi = new ProcessStartInfo();
            string ext = Path.GetExtension( outputAssemblyFileName );
            string extopt = String.Compare( ext, ".exe", true ) == 0 ? "/EXE" : "/DLL";
            psi.Arguments = String.Format( "/NOLOGO /QUIET /OUTPUT=\"{0}\" \"{1}\" {2} {3}", outputAssemblyFileName, ilcodefilename, File.Exists( ilcoderesfile ) ? "/RESOURCES=\"" + ilcoderesfile + "\"" : "", extopt );
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            psi.FileName = "ilasm.exe";
            int exitCode = 0;
            try
            {
                Process proc = Process.Start( psi );
                StreamWriter Log = new StreamWriter( logfile );
                // stderr is read to its end before WaitForExit, so a full pipe cannot block the
                // tool while this process waits for it to exit.
                Log.WriteLine( proc.StandardError.ReadToEnd() );
                proc.WaitForExit( oneminute );
                exitCode = proc.ExitCode;
                Log.Flush(); Log.Close();
                proc.Close();
            }
            catch( System.ComponentModel.Win32Exception )
            {
                // Process.Start throws Win32Exception when the tool cannot be launched, for
                // example when it is not on the path; -1 turns that into an ordinary failure.
                exitCode = -1;
            }
            if( exitCode != 0 )
                return false;

            return true;
        }

        /// <summary>
        /// Same launch-and-log pattern as EmitAssembly, here with ildasm writing IL text to
        /// ilcodefilename.
        /// </summary>
        protected bool DumpIL( string assemblyFileName, string ilcodefilename, string logfile )
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.Arguments = String.Format( "/TEXT /OUT=\"{0}\" \"{1}\"", ilcodefilename, assemblyFileName );
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            psi.FileName = "ildasm.exe";
            int exitCode = 0;
            try
            {
                Process proc = Process.Start( psi );
                StreamWriter Log = new StreamWriter( logfile );
                Log.WriteLine( proc.StandardError.ReadToEnd() );
                proc.WaitForExit( oneminute );
                exitCode = proc.ExitCode;
                Log.Flush(); Log.Close();
                proc.Close();
            }
            catch( System.ComponentModel.Win32Exception )
            {
                exitCode = -1;
            }
            if( exitCode != 0 )
                return false;

            return true;
        }


        /// <summary>
        /// Blanks lines of the IL text in place, so the line count never changes. Lines are split
        /// on '\n' only, which leaves any '\r' on each line; joining with '\n' later restores the
        /// original line endings.
        /// </summary>
        protected void RipOutILCode( string ILfilename, string ILStrippedOutputFilename )
        {
            FileStream ilfile = File.OpenRead( ILfilename );
            StreamWriter ripout = new StreamWriter( ILStrippedOutputFilename );

            Byte[] buf = new Byte[ilfile.Length];
            ilfile.Read( buf, 0, (int)ilfile.Length );
            ilfile.Close();
            ASCIIEncoding enc = new ASCIIEncoding();
            string ilcode = enc.GetString( buf );
            string[] lines = ilcode.Split( '\n' );
            Regex beginbrace = new Regex( @"^\s*\{", RegexOptions.Compiled );
            Regex endbrace = new Regex( @"^\s*\}", RegexOptions.Compiled );
            // Matches the closing brace that ildasm tags with a "// end of" comment; the
            // body-stripping loop stops on it.
            Regex endofmethod = new Regex( @"^\s*\}\s+// end of ", RegexOptions.Compiled );
            Regex isparam = new Regex( @"^\s*\.param\s*\[\d+\]", RegexOptions.Compiled );

            // Branches may move i forward themselves, past the lines they have consumed; the
            // loop's own i++ then resumes after them.
            for( int i = 0; i < lines.Length; i++ )
            {
                /* get rid of VM metout information ...from virtual machine, derived from VB and delegates */
                if( lines[i].StartsWith(".subsystem ") )
                {
                    // The header directive is replaced with a fixed value, so the output does not
                    // carry the input's setting.
                    lines[i] = ".subsystem 0x0003       // WINDOWS_CUI";
                }
                else if( lines[i].StartsWith( ".corflags " ) )
                {
                    lines[i] = ".corflags 0x00000001    //  ILONLY";
                }
                else if( lines[i].StartsWith( ".vtfixup " ) )
                {
                    lines[i] = "";
                }
                else if( lines[i].StartsWith( ".field " ) )
                {
                    // StartsWith matches only unindented lines, so field declarations indented
                    // inside a class body are kept; an attribute on the line just before is
                    // blanked along with it.
                    lines[i] = "";
                    if( lines[i - 1].StartsWith( ".custom " ) )
                        lines[i - 1] = "";
                }
                /* remove method bodies because I'm tooo lazy to generate assembly code */
                else if( lines[i].Contains( ".method " ) )
                {
                    // A P/Invoke method is removed whole. Braces are counted from the declaration,
                    // e.g. "{" gives depth 1 and a nested "{ }" goes to 2 and back; the "}" that
                    // returns depth to 0 is blanked and ends the scan.
                    if( lines[i].Contains( "pinvokeimpl" ) )
                    {
                        int depth = 0;
                        for( ; i < lines.Length; i++ )
                        {
                            if( beginbrace.IsMatch( lines[i] ) )
                                depth++;
                            if( endbrace.IsMatch( lines[i] ) )
                            {
                                depth--;
                                if( depth == 0 )
                                {
                                    lines[i] = "";
                                    break;
                                }
                            }

                            lines[i] = "";
                        }
                    }
                    else
                    {
                        // find the first brace
                        while( !beginbrace.IsMatch( lines[i++] ) ) ;

                        // ignote params
                        if( isparam.IsMatch( lines[i] ) )
                            i++;

                        // remove Attributes in body.. becuase they might be around
                        // somewhere in the body which might have been removed
                        // from the ripped /final asm.
                        if( lines[i].Contains( ".custom " ) )
                        {
                            // Attribute lines are kept, not blanked, up to .maxstack or the
                            // method's end; blanking resumes from there.
                            i++;
                            for( ; i < lines.Length; i++ )
                                if( lines[i].Contains( ".maxstack " ) ||
                                                endofmethod.IsMatch( lines[i] ) )
                                    break;
                        }

                        // Every remaining body line is blanked, but the "end of" brace is kept so
                        // the method stays a declaration with an empty body.
                        for( ; i < lines.Length; i++ )
                        {
                            if( endofmethod.IsMatch( lines[i] ) )
                            {
                                break;
                            }
                            lines[i] = "";
                        }
                    }
                }
                else if( lines[i].StartsWith( ".data " ) )
                {
                    // ".data cil " lines are left as they are. Any other .data line blanks itself
                    // and every line after it, which ends the scan.
                    if( lines[i].StartsWith( ".data cil " ) )
                        continue;
                    for( ; i < lines.Length; i++ )
                        lines[i] = "";

                }
            }

            // Rejoining with '\n' restores the text; the blanked lines remain as empty lines.
            ilcode = String.Join( "\n", lines );

            ripout.Write( ilcode );
            ripout.Flush();
            ripout.Close();
        }
    }
}
