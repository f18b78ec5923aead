// Stand-in for the AutoCAD host program, only the part that starts a plug-in: loads the plug-in
// assembly, creates its IExtensionApplication classes and calls Initialize, runs the named command,
// keeps the application running while a window (such as a palette) is open, and calls Terminate on
// exit.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD
{
    public static class Host
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: AutoCADHost.exe Plugin.dll Command");
                return 1;
            }

            Assembly plugin = Assembly.LoadFrom(args[0]);
            MethodInfo command = plugin.GetTypes()
                .SelectMany(x => x.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(x => x.GetCustomAttributes<CommandMethodAttribute>()
                    .Any(a => string.Equals(a.GlobalName, args[1], StringComparison.OrdinalIgnoreCase)));
            if (command == null)
            {
                Console.Error.WriteLine("Unknown command: " + args[1]);
                return 1;
            }

            var extensions = plugin.GetTypes()
                .Where(x => typeof(IExtensionApplication).IsAssignableFrom(x) && !x.IsAbstract)
                .Select(x => (IExtensionApplication)Activator.CreateInstance(x))
                .ToList();

            var application = new Application { ShutdownMode = ShutdownMode.OnLastWindowClose };
            application.Startup += (sender, e) =>
            {
                extensions.ForEach(x => x.Initialize());
                command.Invoke(null, null);
                if (!application.Windows.Cast<Window>().Any(x => x.IsVisible))
                    application.Shutdown();
            };
            application.Exit += (sender, e) => extensions.ForEach(x => x.Terminate());
            return application.Run();
        }
    }
}
