// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.Runtime), holding only what the plug-ins here
// call.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// A plug-in's entry class: the host calls Initialize when it loads the plug-in and Terminate
    /// when it exits.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// Marks a static method as the command with the given global name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; private set; }
    }
}
