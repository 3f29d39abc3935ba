/*
 * Runs the registration executables under mono and checks what they print and what they write to
 * the registry. Run is the only way each process is started: it captures standard output, waits
 * for exit and fails the test on a nonzero exit code, with the output as the failure message. The
 * regasm test first unregisters, then registers with a code base. It then inspects the class key
 * under HKEY_CLASSES_ROOT and the component key under HKEY_CURRENT_USER. Finally it unregisters
 * and expects both keys to be gone.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class RegistrationTests
{
    /// <summary>
    /// Registry key names ignore case, so this lower-case GUID and the upper-case one in
    /// registration refer to the same class identifier.
    /// </summary>
    private const string clsid = @"CLSID\{09222519-ed60-47c7-901f-a97353434af3}";
    private const string registration = @"Software\GoogleDesktopStandIn\Components\{09222519-ED60-47c7-901F-A97353434AF3}";
    private static readonly string dir = AppDomain.CurrentDomain.BaseDirectory;

    private static string Run(string exe, params string[] args)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, exe) + "\" " + string.Join(" ", args));
        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        using (Process process = Process.Start(start))
        {
            // Output is read to the end before WaitForExit, because a child that fills the
            // redirected pipe would otherwise block and never exit.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output);
            return output;
        }
    }

    [Fact]
    public void PluginRegistrationWithoutModeAndPathPrintsUsage()
    {
        Assert.Contains("USAGE: PluginRegistration.exe Params dllFile", Run("PluginRegistration.exe"));
        // Giving a mode without a dll must still exit with 0 and show the usage text listing
        // -unregister.
        Assert.Contains("-unregister", Run("PluginRegistration.exe", "-register"));
    }

    [Fact]
    public void RegasmRegistersTheGadgetAndUnregistersIt()
    {
        string dll = "\"" + Path.Combine(dir, "gdSollaRio2.dll") + "\"";
        // This clears any registration left by an earlier run, and Run requires it to exit with 0
        // even when nothing is registered.
        Run("regasm.exe", "/unregister", dll);
        Run("regasm.exe", dll, "/codebase");

        using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(clsid))
        {
            Assert.Equal("Credit Card Tool", key.GetValue(""));
            Assert.NotNull(key.OpenSubKey("Control"));
            Assert.Equal("131457", key.OpenSubKey("MiscStatus").GetValue(""));
            Assert.StartsWith("Offers from more than 30 issuers", (string)key.OpenSubKey("Description").GetValue(""));
            Assert.Equal(new Uri(Path.Combine(dir, "gdSollaRio2.dll")).AbsoluteUri, key.OpenSubKey("InprocServer32").GetValue("CodeBase"));
        }
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registration))
        {
            Assert.Equal("Credit Card Tool", key.GetValue("Title"));
            // A DWORD registry value comes back boxed as an int, so this also checks the value's
            // type, not just its number.
            Assert.Equal(1, key.GetValue("DisplayPlugin"));
        }

        Run("regasm.exe", "/unregister", dll);
        Assert.Null(Registry.CurrentUser.OpenSubKey(registration));
        Assert.Null(Registry.ClassesRoot.OpenSubKey(clsid));
    }
}
