using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Simple.FileFunctions;

public static class TextFiles
{
    /// <summary>
    /// Append text file to text, with options for file encoding and new line
    /// </summary>
    /// <param name="Source">Where the text comes from, either a file name or the text itself</param>
    /// <param name="DestFile">The dest text file</param>
    /// <param name="encoding">File encoding for write. Only used if ths is not Null</param>
    /// <param name="NewLine">If true, a new line is appended after the source text</param>
    public static void AppendTextFiles(string Source, string DestFile, Encoding encoding = null, bool NewLine = true)
    {
        string src = string.Empty;
        string dest = string.Empty;
        if (Files.IsValidFilename(Source, true))
        {
            // source is a file
            using (var fs = new FileStream(Source, FileMode.Open, FileAccess.Read))
            {
                StreamReader sr = new StreamReader(fs);
                src = sr.ReadToEnd();
                sr.Close();
            }
        }
        else
        {
            // string text
            src = Source;
        }
        // The destination is read into memory, deleted and rewritten rather than appended in
        // place, so the chosen encoding also applies to the existing text.
        if (File.Exists(DestFile))
        {
            // get dest file
            using (var fs = new FileStream(DestFile, FileMode.Open, FileAccess.Read))
            {
                StreamReader sr = new StreamReader(fs);
                dest = sr.ReadToEnd();
                sr.Close();
            }
            // delete dest file
            Files.Delete(DestFile, true, false, 2000);
        }
        // combine
        StringBuilder combine = new StringBuilder();
        if (!string.IsNullOrEmpty(dest))
        {
            combine.Append(dest);
        }
        // The newline goes after the source text only; existing text is joined with no separator,
        // so it must already end in a newline for the new text to start on its own line.
        if (NewLine)
        {
            combine.AppendLine(src);
        }
        else
        {
            combine.Append(src);
        }

        Files.WaitForFileInUse(DestFile, 1000, 50);
        // write output
        if (encoding != null)
        {
            File.WriteAllText(DestFile, combine.ToString(), encoding);
        }
        else
        {
            // Without an encoding, File.WriteAllText writes UTF-8 with no BOM.
            File.WriteAllText(DestFile, combine.ToString());
        }
    }

    public static List<string> ReadTextFileToList(string filePath)
    {
        FileStream fstream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        StreamReader sr = new StreamReader(filePath);
        List<string> list = new List<string>();
        while (!sr.EndOfStream)
        {
            list.Add(sr.ReadLine());
        }
        sr.Close();
        fstream.Close();
        return list;
    }

    /// <summary>
    /// Detection looks only at a byte-order mark; files without one, including BOM-less UTF-8, and
    /// files that cannot be read, are reported as ASCII.
    /// </summary>
    public static Encoding GetEncoding(string filePath)
    {
        try
        {
            Files.WaitForFileInUse(filePath, 100, 50);
            // Read the BOM
            var bom = new byte[4];
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // A file shorter than four bytes leaves the remaining BOM bytes at zero.
                file.Read(bom, 0, 4);
            }

            // Analyze the BOM
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return Encoding.UTF7;
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return Encoding.UTF8;
            // UTF-32LE must be tested before UTF-16LE because both start with FF FE; swapping the
            // order would report UTF-32LE files as UTF-16LE.
            if (bom[0] == 0xff && bom[1] == 0xfe && bom[2] == 0 && bom[3] == 0) return Encoding.UTF32; //UTF-32LE
            if (bom[0] == 0xff && bom[1] == 0xfe) return Encoding.Unicode; //UTF-16LE
            if (bom[0] == 0xfe && bom[1] == 0xff) return Encoding.BigEndianUnicode; //UTF-16BE
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return new UTF32Encoding(true, true); //UTF-32BE
            return Encoding.ASCII;
        }
        catch (System.Exception)
        {
            // fall back to ascii
            return Encoding.ASCII;
        }
    }

    public static void SetEncoding(string filePath, Encoding encoding)
    {
        // Because files without a BOM are reported as ASCII, such a file is rewritten whenever any
        // other encoding is requested.
        if (GetEncoding(filePath) != encoding)
        {
            string text = File.ReadAllText(filePath);
            File.WriteAllText(filePath, text, encoding);
        }
    }

}
