using System;
using System.IO;

namespace gdSollaRio2
{
    internal class Settings
    {
        /// <summary>
        /// The file of the saved search criteria (SamplePlugin.SaveCurrentCategory and InitNew).
        /// </summary>
        internal static string FileSettings = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "gdSollaRio2.settings");
    }
}
