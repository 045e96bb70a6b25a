// Stand-in for the framework's installutil.exe, the host that runs a program's installers (the
// service's ProjectInstaller). Mono's takes every argument that starts with "/" for a switch, so
// it can't be handed a Linux path, and rejects /LogFile=; and Mono's Installer runs none of the
// installers it holds. This one loads the program and runs each [RunInstaller(true)] installer
// and those it holds, with the program's path as "assemblypath".
// Usage: installutil [/u] [/LogFile=[file]] program
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

namespace InstallUtil
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            bool uninstall = false;
            string program = null;
            foreach (string arg in args)
            {
                string text = arg.Trim().Trim('"');
                string lower = text.ToLowerInvariant();
                if (lower == "/u" || lower == "-u" || lower == "/uninstall" || lower == "-uninstall")
                    uninstall = true;
                else if (lower.StartsWith("/logfile") || lower.StartsWith("-logfile"))
                    continue;
                else if (text.Length > 0)
                    program = text;
            }
            if (program == null)
            {
                Console.Error.WriteLine("Usage: installutil [/u] [/LogFile=[file]] program");
                return 1;
            }

            try
            {
                program = Path.GetFullPath(program);
                var context = new InstallContext();
                context.Parameters["assemblypath"] = program;
                var state = new Hashtable();
                foreach (Type type in Assembly.LoadFrom(program).GetTypes())
                {
                    var run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                    if (type.IsAbstract || !typeof(Installer).IsAssignableFrom(type) || run == null || !run.RunInstaller)
                        continue;
                    Run((Installer)Activator.CreateInstance(type), context, state, uninstall);
                }
                Console.WriteLine(uninstall ? "The uninstall has completed: " + program : "The install has completed: " + program);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine((uninstall ? "The uninstall failed: " : "The install failed: ") + (ex.InnerException ?? ex).Message);
                return 1;
            }
        }

        private static void Run(Installer installer, InstallContext context, IDictionary state, bool uninstall)
        {
            installer.Context = context;
            if (uninstall)
                installer.Uninstall(state);
            else
                installer.Install(state);
            foreach (Installer child in installer.Installers)
                Run(child, context, state, uninstall);
        }
    }
}
