// Stand-in for the robot controller's HMI, not the real one: starts the list monitor plug-in with
// a configuration file and, optionally, the tab to open; without them the plug-in gets none.
using System;
using System.IO;
using System.Windows.Forms;

namespace BelneVel.Start
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length > 2)
            {
                Console.Error.WriteLine("usage: KRCListMonitorStart.exe [configuration.xml [tab]]");
                return 2;
            }
            object[] parameter = (object[])args.Clone();
            if (args.Length > 0)
            {
                parameter[0] = Path.GetFullPath(args[0]);
                // Paths in the configuration, such as its icons, are taken from its folder.
                Directory.SetCurrentDirectory(Path.GetDirectoryName((string)parameter[0]));
            }
            Application.Run(new HmiForm(HmiForm.CreateModel(Environment.CurrentDirectory), parameter));
            return 0;
        }
    }
}
