/*
 * Drives an import plug-in from the command line. It loads ImportContentverse.dll from the
 * program's folder and creates the first concrete ISettingsLink type in it. It fills in server,
 * room, user and password, then lists the document types, the fields of one chosen type and the
 * server settings. GetDocTypeList has to run first, since it connects and fills DocTypes.
 * SelectedType must be set before GetFieldList. The exit code is 2 for too few arguments, 1 when
 * there is no session or the listing throws, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using Simple.Settings.Import;

namespace ImportContentverse.Example
{
    /// <summary>
    /// Does the settings-import host's part: loads the plug-in and creates it through ISettingsLink,
    /// logs in (GetDocTypeList connects), lists the document types, selects one and lists its fields.
    /// Usage: ImportContentverseExample SERVER ROOM USER PASSWORD [INDEX-OF-TYPE]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: ImportContentverseExample SERVER ROOM USER PASSWORD [INDEX-OF-TYPE]");
                return 2;
            }

            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImportContentverse.dll"));
            // Activator needs the chosen type to have a public parameterless constructor.
            Type linkType = plugin.GetTypes().First(t => typeof(ISettingsLink).IsAssignableFrom(t) && !t.IsAbstract);
            var link = (ISettingsLink)Activator.CreateInstance(linkType);
            link.ServerID = args[0];
            link.DatabaseID = args[1];
            link.UserID = args[2];
            link.Password = new SecureString();
            foreach (char c in args[3])
            {
                link.Password.AppendChar(c);
            }

            try
            {
                if (!link.GetDocTypeList())
                {
                    Console.WriteLine("No session");
                    return 1;
                }

                Console.WriteLine("Document types:");
                for (int i = 0; i < link.DocTypes.Count; i++)
                {
                    Console.WriteLine("  " + i + ": " + link.DocTypes[i].TypeName + " (" + link.DocTypes[i].TypeNumber + ")");
                }

                // The fifth argument picks a type by its printed position, else the first one; for
                // example, 2 selects the third type listed above.
                link.SelectedType = args.Length > 4 ? int.Parse(args[4]) : 0;
                link.GetFieldList();
                Console.WriteLine("Fields of " + link.DocTypes[link.SelectedType].TypeName + ":"
                                  + (link.FieldList.Count == 0 ? " none" : ""));
                foreach (DocField field in link.FieldList)
                {
                    Console.WriteLine("  " + field.FieldName);
                }

                // A null ServerSettings is printed as an empty list rather than reaching Select.
                Console.WriteLine("Settings: " + string.Join(", ",
                    (link.ServerSettings ?? new System.Collections.Generic.Dictionary<string, string>())
                    .Select(s => s.Key + "=" + s.Value)));
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
                return 1;
            }
        }
    }
}
