// The product's application information (Simple.FileFunctions.ApplicationInfo), as 006 calls it:
// the version and the folder of the running program.
using System;
using System.IO;
using System.Reflection;

namespace Simple.FileFunctions
{
    public static class ApplicationInfo
    {
        private static Assembly Program
        {
            get { return Assembly.GetEntryAssembly() ?? typeof(ApplicationInfo).Assembly; }
        }

        public static Version Version
        {
            get { return Program.GetName().Version; }
        }

        /// <summary>The folder of the program, where its helper programs and libraries lie.</summary>
        public static string EXEFolder
        {
            get { return Path.GetDirectoryName(Program.Location); }
        }
    }
}
