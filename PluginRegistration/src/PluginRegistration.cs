/*
 * Registers or unregisters an assembly for COM by running the .NET Framework regasm.exe tool in a
 * hidden window and blocking until it exits. Main takes a mode flag and a file path from the first
 * two arguments. Both actions build the tool path with getNetDir and the file argument with
 * quoteArgument; anything else prints usage.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace PluginRegistration
{
	class PluginRegistration
	{
        [STAThread]
        static void Main(string[] args)
        {
            string nextParam = null;
            string dllFile = null;
            // With fewer than two arguments nextParam stays null, so the switch falls through to
            // the usage text.
            if (args != null && args.Length > 1)
            {
                nextParam = args[0];
                dllFile = args[1];
            }
            switch (nextParam)
            {
                case "-register":
                    PluginRegistration.register(dllFile);
                    break;
                case "-unregister":
                    PluginRegistration.unregister(dllFile);
                    break;
                default:
                    PluginRegistration.printInstructions();
                    break;
            }
        }

        static void printInstructions()
        {
            Console.WriteLine("BrinoNor plugin for google desktop registration utility");
            Console.WriteLine("USAGE: PluginRegistration.exe Params dllFile");
            Console.WriteLine("Valid Params:");
            Console.WriteLine(" -register");
            Console.WriteLine(" -unregister");
        }



        private static void register(string gdAssembly)
        {
            // The /codebase switch makes regasm record the assembly's file location, so it can be
            // loaded from where it sits.
            ProcessStartInfo psi = new ProcessStartInfo(getNetDir() + "regasm.exe", quoteArgument(gdAssembly) + " /codebase");
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            Process p = Process.Start(psi);
            // Polls every 200 ms until the tool finishes; its exit code is not read.
            while (!p.HasExited)
            {
                Thread.Sleep(200);
            }

        }

        private static void unregister(string gdAssembly)
        {
            ProcessStartInfo psi = new ProcessStartInfo(getNetDir() + "regasm.exe", "/unregister " + quoteArgument(gdAssembly));
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            Process p = Process.Start(psi);
            while (!p.HasExited)
            {
                Thread.Sleep(200);
            }
        }

        private static string quoteArgument(string value)
        {
            if (value == null)
                return value;
            // Embedded quotes are removed rather than escaped, so a"b.dll becomes "ab.dll" and
            // stays a single argument.
            return "\"" + value.Replace("\"", "") + "\"";
        }
        
        
        private static string getNetDir()
        {
            // Example: with C:\Windows\System32 as the system folder and runtime 4.0.30319, the
            // result is C:\Windows\Microsoft.NET\Framework\v4.0.30319\, which is the 32-bit
            // Framework folder.
            string netDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);
            netDir = System.IO.Path.GetDirectoryName(netDir);
            Version version = System.Environment.Version;
            netDir = netDir + @"\Microsoft.NET\Framework\" + String.Format("v{0}.{1}.{2}", version.Major, version.Minor, version.Build) + @"\";
            return netDir;
        }
	}
}
