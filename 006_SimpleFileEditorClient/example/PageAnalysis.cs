using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Simple.FileEditor.Client;

namespace FileEditorClientExample
{
    /// <summary>
    /// The host's tags, page analysis, zone and protected-PDF calls, on a loaded job (pages from 0 where the
    /// call reads the image, from 1 for the zone calls):
    ///
    ///   JOB tags VALUE                    ReplaceTags(VALUE, JOB)
    ///   JOB autorotate FILE               ProcessFile with autorotate (behind the FineReader licence)
    ///   JOB rotatepage FILE [PAGE]        AutoRotatePage, erasing black borders
    ///   JOB blank FILE [PERCENT]          IsBlankPage
    ///   JOB pixels FILE PAGE X Y W H [OUT] CountPixels, writing the region to OUT
    ///   JOB boxline FILE PAGE START THRESHOLD [MARGIN] FindYCoordinate
    ///   JOB zoneadjust FILE PAGE X Y W H TEXT GetZoneAdjustment
    ///   JOB matchzone FILE PAGE X Y W H   MatchZoneToText
    ///   JOB passwordbox PROMPT            PasswordBox
    ///   JOB pdfpassword FILE PASSWORD OUT [OP ARGS...] PdfPassword, then GetPageCount, ConvertTiffFile to OUT and GetPDFText;
    ///                                     with OP the file or capture operation OP ARGS (FileOps.cs: split, merge, savepage...;
    ///                                     Capture.cs: barcodes...) after them
    ///   JOB viewpdf FILE PASSWORD         an AnnoViewer with PDFPassword on FILE for 5 seconds
    /// </summary>
    internal static class PageAnalysis
    {
        public static int Run(FileClient client, string[] args)
        {
            int N(int i) { return int.Parse(args[i]); }
            var file = args.Length > 2 && args[2].Length > 0 ? Path.GetFullPath(args[2]) : "";
            switch (args[1])
            {
                case "tags":
                    if (args.Length < 3) { Console.WriteLine("usage: JOB tags VALUE"); return 2; }
                    Console.WriteLine("ReplaceTags: \"" + client.ReplaceTags(args[2], client.ConfigFile) + "\"");
                    return 0;
                case "autorotate":
                    client.ProcessFile(file, false, false, 0, false, false, true, false, false, false, 0);
                    Console.WriteLine("ProcessFile(autorotate): FREnabled " + client.FREnabled + (client.FREnabled ? "" : ": not licensed, the pages are left as they are"));
                    return 0;
                case "rotatepage":
                    Console.WriteLine("AutoRotatePage: " + (client.AutoRotatePage(file, args.Length > 3 ? N(3) : 0, true) ? "turned upright" : "already upright"));
                    return 0;
                case "blank":
                    Console.WriteLine("IsBlankPage: " + client.IsBlankPage(file, args.Length > 3 ? float.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture) : -1));
                    return 0;
                case "pixels":
                    Console.WriteLine("CountPixels: " + client.CountPixels(file, N(3), N(4), N(5), N(6), N(7), args.Length > 8 ? Path.GetFullPath(args[8]) : ""));
                    return 0;
                case "boxline":
                    Console.WriteLine("FindYCoordinate: " + client.FindYCoordinate(file, N(3), N(4), N(5), args.Length > 6 ? N(6) : 0));
                    return 0;
                case "zoneadjust":
                    var adjustment = client.GetZoneAdjustment(file, N(3), N(4), N(5), N(6), N(7), args[8]);
                    Console.WriteLine("GetZoneAdjustment: " + adjustment[0] + ", " + adjustment[1]);
                    return 0;
                case "matchzone":
                    Console.WriteLine("MatchZoneToText: \"" + client.MatchZoneToText(file, N(3), N(4), N(5), N(6), N(7)) + "\"");
                    return 0;
                case "passwordbox":
                    Console.WriteLine("PasswordBox: \"" + client.PasswordBox(args[2], "") + "\"");
                    return 0;
                case "pdfpassword":
                    client.PdfPassword = args[3];
                    Console.WriteLine("GetPageCount: " + client.GetPageCount(file) + "; ConvertTiffFile: " + client.ConvertTiffFile(file, Path.GetFullPath(args[4])) + "; GetPDFText: \"" + client.GetPDFText(file).Trim() + "\"");
                    var opArgs = new[] { args[0] }.Concat(args.Skip(5)).ToArray();
                    return args.Length <= 5 ? 0 : new[] { "scan", "ocr", "barcodes", "match" }.Contains(args[5]) ? Capture.Run(client, opArgs) : FileOps.Run(client, opArgs);
                case "viewpdf":
                    using (var form = new Form { Text = "AnnoViewer - " + Path.GetFileName(file), Width = 900, Height = 700 })
                    {
                        var viewer = new AnnoViewer { Dock = DockStyle.Fill };
                        form.Controls.Add(viewer);
                        var timer = new Timer { Interval = 5000 };
                        timer.Tick += (s, e) => { timer.Stop(); form.Close(); };
                        form.Shown += (s, e) =>
                        {
                            viewer.PDFPassword = args[3];
                            viewer.Image = file;
                            Console.WriteLine("AnnoViewer with PDFPassword: " + viewer.PageCount + " page(s)");
                            timer.Start();
                        };
                        Application.Run(form);
                    }
                    return 0;
            }
            return 2;
        }
    }
}
