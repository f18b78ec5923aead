/*
 * Command-line entry point. With no arguments it prints usage; with one argument it writes a
 * "_i"-suffixed reference assembly beside the source; with two arguments it writes to the given
 * file or folder. More than two arguments match no branch, and the program ends without output.
 */
using System;
using System.IO;

namespace Autodesk.AutoCAD.Build.Utils
{
    class Program
    {
        /// <summary>
        /// The three usage forms shown here match the path rules of the one- and two-argument
        /// GenerateRippedAssembly overloads.
        /// </summary>
        static private void showusage()
        {
            Console.WriteLine( "Simple Utility to create Reference Assemblies by removing methods body" );
            Console.WriteLine();
            Console.WriteLine( "The generated Assembly can be included in SDK and compiled against" );
            Console.WriteLine( "However,assemblies shipped in the product can be used at runtime" );
            Console.WriteLine( "Usage:" );
            Console.WriteLine( "{0} Source [Dest[\\]]", AppDomain.CurrentDomain.FriendlyName );
            Console.WriteLine();
            Console.WriteLine( "Source - Assembly File that needs whose methods need to be ripped" );
            Console.WriteLine( "Dest   - Name of output file to created." );
            Console.WriteLine( "   if Dest is not specified Source_i.* will be created " );
            Console.WriteLine( "   in the same folder as src" );
            Console.WriteLine( "   eg: {0} %CBIN%\\accui.dll will generate %CBIN%\\accui_i.dll", AppDomain.CurrentDomain.FriendlyName );
            Console.WriteLine();
            Console.WriteLine( "   if Dest ends with '\\' then dest is assumed to be a path" );
            Console.WriteLine( "   and will create dest\\src.*" );
            Console.WriteLine( "   i.e.  _i will not be appended." );
            Console.WriteLine( "   eg: {0} %CBIN%\\accui.dll u:\\develop\\ will create u:\\develop\\accui.dll", AppDomain.CurrentDomain.FriendlyName );
            Console.WriteLine();
            Console.WriteLine( "   if dest is full path then dest to file it will be used as is" );
            Console.WriteLine( "   eg: {0} %CBIN%\\accui.dll u:\\develop\\accuisdk.dll will create u:\\develop\\accuisdk.dll", AppDomain.CurrentDomain.FriendlyName );

        }
        /// <summary>
        /// Main returns void and discards the bool from GenerateRippedAssembly, so success or
        /// failure shows only in the console messages.
        /// </summary>
        static void Main( string[] args )
        {
            if( args.Length < 1 )
                showusage();
            else if( args.Length == 2 )
            {
                ILRipper rip = new ILRipper();
                rip.GenerateRippedAssembly( args[0], args[1] );
            }
            else if( args.Length == 1 )
            {
                ILRipper rip = new ILRipper();
                rip.GenerateRippedAssembly( args[0] );
            }
        }
    }
}
