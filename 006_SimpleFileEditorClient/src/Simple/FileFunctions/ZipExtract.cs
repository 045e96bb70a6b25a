// Member of the product's shared helper library (Simple.FileFunctions) that only 006 calls: every
// zip archive in a folder unpacked where it lies, its files overwriting those of the same name.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Simple.FileFunctions
{
    public static class ZipExtract
    {
        /// <summary>Unpacks the archives (and those in subfolders when recursing); returns the failures, one a line, or an empty string.</summary>
        public static string ExtractFolder(string folder, bool recurse, bool deleteArchives)
        {
            var errors = new StringBuilder();
            foreach (var archive in Directory.GetFiles(folder, "*.zip", recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                try
                {
                    var target = Path.GetFullPath(Path.GetDirectoryName(archive));
                    using (var zip = ZipFile.OpenRead(archive))
                    {
                        foreach (var entry in zip.Entries)
                        {
                            var path = Path.GetFullPath(Path.Combine(target, entry.FullName));
                            if (entry.Name.Length == 0) { Directory.CreateDirectory(path); continue; }
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            entry.ExtractToFile(path, true);
                        }
                    }
                    if (deleteArchives) { File.Delete(archive); }
                }
                catch (Exception ex)
                {
                    Diag.Error("Unable to extract " + archive, ex);
                    errors.AppendLine(archive + ": " + ex.Message);
                }
            }
            return errors.ToString().TrimEnd();
        }
    }
}
