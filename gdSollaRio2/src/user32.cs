/*
 * Imports two window-lookup functions through P/Invoke. The A entry points are used, so strings
 * are marshalled as ANSI.
 */
namespace gdSollaRio2
{
	using System;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Defines a few user32.dll methods.
	/// </summary>
	internal class user32
	{
		[DllImport("user32", EntryPoint="FindWindowExA")]
		internal static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

		[DllImport("User32.dll", EntryPoint="FindWindowA")] 
		internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

	}
}
