using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace MyPaletteWebcast
{
    public class MyPlugin : IExtensionApplication
    {
        public void Initialize()
        {
        }

        public void Terminate()
        {
        }

        static PaletteSet ps = null;
        static UserControl1 myUserControl = null;

        [CommandMethod("MyCommand")]  //this attribute marks the following method as a command to execute in AutoCAD, 
                                    //the "MyCommand" is the name of the command as it appears in AutoCAD when it is run
        public static void MyCommand()
        {
            // Built only on the first run; later runs reuse this palette and control, keeping
            // their state.
            if(ps == null)
            {
                ps = new PaletteSet("MyCommand");
                myUserControl = new UserControl1();
                ps.AddVisual("MyPalette", myUserControl);
            }
            // Reopens the palette if the user closed it.
            ps.Visible = true;
        }
    }
}
