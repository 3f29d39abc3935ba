// Stand-in for Windows' regasm.exe, which can't be had here. It does the part of it that the
// gadget's registration rests on: writes (or deletes) the CLSID keys of the assembly's public
// COM-visible classes that have a Guid attribute, and calls their [ComRegisterFunction] or
// [ComUnregisterFunction] methods. Mono keeps the registry in files.
//   regasm.exe assembly [/codebase]
//   regasm.exe /unregister assembly
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;

/// <summary>
/// Main reads the flags and the assembly path. For each qualifying exported class, it either calls
/// the unregister methods and then deletes the CLSID tree, or writes the InprocServer32 values and
/// then calls the register methods. Unlike regasm.exe, it writes no ProgId or ThreadingModel
/// entries, and any exception ends the run with code 100.
/// </summary>
public class Regasm
{
    public static int Main(string[] args)
    {
        bool unregister = false;
        bool codebase = false;
        string file = null;
        foreach (string arg in args)
        {
            if (arg == "/unregister" || arg == "/u")
                unregister = true;
            else if (arg == "/codebase")
                codebase = true;
            else
                file = arg;
        }
        if (file == null)
        {
            Console.Error.WriteLine("USAGE: regasm.exe assembly [/codebase] | regasm.exe /unregister assembly");
            return 1;
        }

        try
        {
            Assembly assembly = Assembly.LoadFrom(file);
            foreach (Type type in assembly.GetExportedTypes())
            {
                if (!type.IsClass || type.IsAbstract || !IsComVisible(type) || !type.IsDefined(typeof(GuidAttribute), false))
                    continue;
                string key = @"CLSID\" + type.GUID.ToString("B");
                if (unregister)
                {
                    Call(type, typeof(ComUnregisterFunctionAttribute));
                    Registry.ClassesRoot.DeleteSubKeyTree(key, false);
                }
                else
                {
                    using (RegistryKey server = Registry.ClassesRoot.CreateSubKey(key + @"\InprocServer32"))
                    {
                        server.SetValue("", "mscoree.dll");
                        server.SetValue("Class", type.FullName);
                        server.SetValue("Assembly", assembly.FullName);
                        if (codebase)
                            server.SetValue("CodeBase", new Uri(assembly.Location).AbsoluteUri);
                    }
                    Call(type, typeof(ComRegisterFunctionAttribute));
                }
            }
            Console.WriteLine(unregister ? "Types un-registered successfully" : "Types registered successfully");
            return 0;
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException)
                e = e.InnerException;
            Console.Error.WriteLine("RegAsm : error : " + e.Message);
            return 100;
        }
    }

    private static bool IsComVisible(Type type)
    {
        object[] visible = type.GetCustomAttributes(typeof(ComVisibleAttribute), false);
        if (visible.Length == 0)
            visible = type.Assembly.GetCustomAttributes(typeof(ComVisibleAttribute), false);
        return visible.Length == 0 || ((ComVisibleAttribute)visible[0]).Value;
    }

    private static void Call(Type type, Type attribute)
    {
        foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (method.IsDefined(attribute, false))
                method.Invoke(null, new object[] { type });
        }
    }
}
