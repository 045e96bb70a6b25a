/*
 * Runs as a command-line OCR worker that a parent process drives over a named pipe. Main first
 * applies logging settings from the registry, then either writes the engine's language list to a
 * temp file and exits, or requires a registry value to match an encrypted hour stamp before doing
 * any work. With at least three arguments it connects to the pipe named by the first, builds OCR
 * zones from an argument string or a job XML file, and loops over pipe lines that start jobs or
 * swap in new input and output paths. Each job goes through the single lazily created editor
 * behind imgOCR, and WriteDoneSignal drops an empty text-extension file beside the output so the
 * parent can see a job has ended.
 */
using Simple.FileFunctions;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Drawing;
using Atalasoft.PdfDoc;
using Atalasoft.Imaging.Ocr;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using Atalasoft.Imaging.ImageProcessing;
using System.Runtime.InteropServices;
using Simple.OCR;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Diagnostics;

namespace Simple.OCR.FineReader
{
    /// <summary>
    /// Turns a list of file/frame pairs into an array of frame numbers plus, when every pair names
    /// the same file, that file's name.
    /// </summary>
    [Serializable]
    public class PageSelection
    {
        public string SourceFile = string.Empty;
        public List<FileFramePair> Items;
        public int[] Pages;

        /// <summary>
        /// Leaves Items and Pages null and SourceFile empty.
        /// </summary>
        public PageSelection()
        {
        }

        /// <summary>
        /// Copies the pairs into Items and their frames into Pages in the same order. SourceFile
        /// starts as the first pair's file and becomes empty once any pair names another file; it
        /// then stays empty because later names no longer match it. For example, a.tif frames 0 and
        /// 2 give SourceFile a.tif and Pages [0, 2], while a.tif frame 0 with b.tif frame 1 gives
        /// an empty SourceFile and Pages [0, 1]. Null or empty input leaves SourceFile empty and
        /// both collections null.
        /// </summary>
        public PageSelection(FileFramePair[] pageList)
        {
            if (pageList == null)
            {
                SourceFile = string.Empty;
                Pages = null;
                Items = null;
                return;
            }

            if (pageList.Length == 0)
            {
                SourceFile = string.Empty;
                Pages = null;
                Items = null;
                return;
            }

            Items = new List<FileFramePair>();
            Pages = new int[pageList.Length];

            SourceFile = pageList[0].FileName;

            int i = 0;
            foreach (FileFramePair ff in pageList)
            {
                if (ff.FileName != SourceFile)
                {
                    SourceFile = string.Empty;
                }
                Items.Add(ff);
                Pages[i] = ff.Frame;
                i++;
            }
        }
    }


    class Program
    {
        private static OCREditor _imgOCR = null;
        /// <summary>
        /// Name of the registry setting whose value must equal the encrypted hour stamp computed in
        /// Main.
        /// </summary>
        private const string _keyReg = "85e59c6b-3c44-4fe4-840f-8535201f7507";
        private const string _keyLog = "ProcessLog";
        private const string _keyLogLevel = "ProcessLogLevel";
        private const string _keyLang = "OCRLanguage";
        /// <summary>
        /// Lower-cased option string from the fourth argument. Options are tested with Contains, so
        /// a letter anywhere in the string switches its option on.
        /// </summary>
        private static string Flag = string.Empty;
        /// <summary>
        /// Connection to the parent process; Main reads its commands from it one line at a time.
        /// </summary>
        private static NamedPipeClientStream _pipeIn = null;
        private const string _msgStart = "START";
        private const string _msgStop = "STOP";
        /// <summary>
        /// Extension for text output and for completion signal files. A job XML file can replace
        /// it, and it is stored without a leading dot.
        /// </summary>
        private static string _textExt = "txt";
        /// <summary>
        /// Output path taken from the command line. The outer catch in Main signals this path, even
        /// after pipe messages have replaced the local output path.
        /// </summary>
        private static string _lastOutFile = string.Empty;

        /// <summary>
        /// Creates the OCR editor on first use. If the constructor throws, the message is logged
        /// and null is returned with the field still null, so the next access tries again.
        /// </summary>
        public static OCREditor imgOCR
        {
            get
            {
                if (_imgOCR == null)
                {
                    WriteLog("FineReader Engine");
                    try
                    {
                        _imgOCR = new OCREditor(OCREngines.FineReader);

                    }
                    catch (Exception e)
                    {
                        WriteLog(e.Message);
                    }
                }
                return _imgOCR;
            }
        }

        /// <summary>
        /// Touch the completion signal immediately after the worker writes its final text output.
        /// Does not block when the directory/file cannot be created.
        /// </summary>
        private static void WriteDoneSignal(string outFile)
        {
            try
            {
                if (string.IsNullOrEmpty(outFile)) return;

                // The signal path is derived from the output name with _textExt. An existing file
                // at that path already counts as the signal, so an output that carries the text
                // extension is left untouched.
                string path = FileTypes.SetType(outFile, _textExt);
                if (File.Exists(path)) return;

                string dir = Path.GetDirectoryName(path);
                // A missing folder is not created; the signal is simply skipped.
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return;

                try
                {
                    // CreateNew fails instead of truncating if the file appears between the check
                    // above and here. The empty using block creates a zero-length file and closes
                    // it at once.
                    using (new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite))
                    {
                    }
                }
                catch (IOException)
                {
                    // Another process created it; the outer File.Exists check will pass next poll.
                    return;
                }

                WriteLog("Wrote OCR completion signal: " + path);
            }
            catch (Exception ex)
            {
                WriteLog("Could not write OCR completion signal for " + outFile + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Sends each message both to the console and to Diag, at Verbose unless the caller gives a
        /// level.
        /// </summary>
        public static void WriteLog(string text, DiagLevel level = DiagLevel.Verbose)
        {
            Console.WriteLine(text);
            Diag.Write(text, level);
        }

        static void Main(string[] args)
        {
            try
            {
                // --- logging ---
                var fastlog = Reg32.GetVBSetting(_keyLog, "", "");
                // The OCR language defaults to English when no setting exists, and it is passed to
                // each OCRImage call.
                var oemLang = Reg32.GetVBSetting(_keyLang, "", "English");
                string logLevel = Reg32.GetVBSetting(_keyLogLevel, "", "");

                // A numeric level is clamped to 0..4 before the cast to DiagLevel, so 7 becomes 4
                // and -2 becomes 0. A non-numeric or empty setting leaves Diag.Level as it was.
                int levelMode;
                if (Int32.TryParse(logLevel, out levelMode))
                {
                    if (levelMode > 4)
                        levelMode = 4;
                    if (levelMode < 0)
                        levelMode = 0;
                    Diag.Level = (DiagLevel)levelMode;
                }

                // Reading imgOCR here creates the engine before any mode is chosen. A fourth
                // argument containing z, such as a flag string with zz, selects the zone log
                // segment name.
                if (!string.IsNullOrEmpty(fastlog))
                {
                    if (args.Length > 3)
                    {
                        if (args[3].Contains("z"))
                            imgOCR.LogSegment = "OCRZONE";
                        else
                            imgOCR.LogSegment = "OCRPAGE";

                    }
                    imgOCR.LogFile = fastlog;
                    fastlog = imgOCR.LogFile;
                }

                // write out language file and quit
                if (args.Length == 0 || args[0].Contains("Languages"))
                {
                    var Languages = new StringBuilder();
                    string languageFile = Path.Combine(Folders.TempFolderPath("Brightwater Labs"), "FRLanguages.txt");
                    WriteLog("Creating Language File " + languageFile);
                    imgOCR.SetOCRMode(true);

                    if (!File.Exists(languageFile))
                    {
                        var languages = imgOCR.GetSupportedLanguages();

                        foreach (var lang in languages)
                        {
                            Languages.AppendLine(lang.EnglishName);

                        }
                        File.WriteAllText(languageFile, Languages.ToString());
                    }
                    return;
                }

                // check key
                var _curDate = DateTime.Now.ToString("yyyyMMddhh");
                var _hasheddate = EncryptionUtility.EncryptString(ref _curDate);
                var keydata = Reg32.GetVBSetting(_keyReg, "", "");

                if (keydata != _hasheddate)
                {
                    // maybe we're just out by an hour?
                    _curDate = DateTime.Now.AddHours(-1).ToString("yyyyMMddhh");
                    _hasheddate = EncryptionUtility.EncryptString(ref _curDate);

                    // Neither hour matched. The requested output is signalled, when one was given,
                    // so the parent is not left waiting, and the worker exits without connecting
                    // to the pipe.
                    if (keydata != _hasheddate)
                    {
                        WriteLog("OCR is not licensed. Closing", DiagLevel.Error);
                        if (args.Length > 2) WriteDoneSignal(args[2]);
                            return;
                    }
                }

                // check args
                bool zoneMode = false;
                // Rasterising resolution for PDF input; a job XML file can override both values.
                int _pdfX = 400;
                int _pdfY = 400;
                Thread.CurrentThread.Name = "OCR";
                // With fewer than three arguments there is nothing more to do, and Main falls
                // through to the shutdown in finally.
                if (args.Length >= 3)
                {
                    var _pipename = args[0];
                    // Connect blocks until the parent's pipe server accepts the connection.
                    _pipeIn = new NamedPipeClientStream(_pipename);
                    _pipeIn.Connect();

                    string _in = args[1];
                    string _out = args[2];
                    _lastOutFile = _out;
                    string _zones = string.Empty;
                    // Zones collected from the argument string or the job file; they reach the
                    // editor only in zone mode.
                    List<Zone> ocrRegions = new List<Zone>();
                    // True keeps the worker reading pipe commands after a job; only the m flag
                    // without a cloud engine clears it.
                    var LongRunning = true;
                    string xmlFile = string.Empty;


                    if (args.Length > 3)
                    {
                        _zones = args[3];
                        // A leading dash marks a flag string, and the zone list or job file then
                        // moves to the fifth argument.
                        if (_zones.StartsWith("-"))
                        {
                            Flag = _zones.ToLower();
                            // The parent names its cloud text engines "-cloudocr" and "-llm", words
                            // rather than letters: this worker's flag for them is "aws".
                            if (Flag == "-cloudocr" || Flag == "-llm")
                                Flag = "-aws";
                            if (args.Length > 4)
                            {
                                // The value is tested as given, so a job file is found on a
                                // case-sensitive path.
                                _zones = args[4];
                                // A fifth argument that names an existing file is read as a job
                                // XML file; otherwise it stays and is parsed as a zone list below.
                                if (File.Exists(_zones))
                                {
                                    xmlFile = _zones;
                                    _zones = "";
                                }
                            }
                            else
                                _zones = "";


                        }

                        // Zones are separated by | and each holds x,y,width,height with an
                        // optional field type and character count. For example,
                        // 10,20,300,40|10,80,300,40,2,12 gives two zones, the second with
                        // FieldType 2 and CharCount 12.
                        if (!string.IsNullOrEmpty(_zones))
                        {
                            foreach (string z in _zones.Split('|'))
                            {
                                string[] ocrZone = z.Split(',');
                                Zone ocrZ = new Zone();
                                Rectangle zr = new Rectangle();
                                zr.X = Int32.Parse(ocrZone[0]);
                                zr.Y = Int32.Parse(ocrZone[1]);
                                zr.Width = Int32.Parse(ocrZone[2]);
                                zr.Height = Int32.Parse(ocrZone[3]);
                                if (ocrZone.Length > 4)
                                {
                                    ocrZ.FieldType = int.Parse(ocrZone[4]);
                                    ocrZ.CharCount = int.Parse(ocrZone[5]);

                                }
                                ocrZ.Region = zr;
                                ocrRegions.Add(ocrZ);
                            }
                        }
                        if (!string.IsNullOrEmpty(xmlFile))
                        {
                            XmlDocument dom = new XmlDocument();
                            // With XmlResolver set to null, Load does not fetch external resources
                            // that the file refers to.
                            dom.XmlResolver = null;
                            dom.Load(xmlFile);
                            XmlNodeList ParseNodes = dom.SelectNodes("/SIMPLE_CONFIG/JALNONIX_JOB/INDEX/FIELD_LIST/INDEX_FIELD");
                            // PDF_X and PDF_Y must both exist and hold integers. Otherwise the
                            // exception reaches the outer catch, which signals the original output
                            // and exits.
                            _pdfX = int.Parse(dom.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/ADVANCED/PDF_X").InnerText);
                            _pdfY = int.Parse(dom.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/ADVANCED/PDF_Y").InnerText);
                            XmlNode xmlTextExt = dom.SelectSingleNode("/SIMPLE_CONFIG/JALNONIX_JOB/OCR/TEXT_FILE_TYPE");
                            // TEXT_FILE_TYPE is optional. It is trimmed and stripped of leading
                            // dots, so " .csv" becomes csv.
                            if (xmlTextExt != null && !string.IsNullOrWhiteSpace(xmlTextExt.InnerText))
                                _textExt = xmlTextExt.InnerText.Trim().TrimStart('.');
                            Zone thisOCRseg = null;
                            // Inside each INDEX_FIELD, a TYPE child with the text OCR starts a
                            // zone, and only the children after it fill that zone; children before
                            // it are ignored. An OCR_USE_FULL_PAGE value above zero drops the zone
                            // and ignores the rest of that field, so the field adds no region.
                            foreach (XmlNode node in ParseNodes)
                            {
                                bool Inlist = false;
                                foreach (XmlNode e in node.ChildNodes)
                                {
                                    if (e.Name == "TYPE" && e.InnerText == "OCR")
                                    {
                                        thisOCRseg = new Zone();
                                        Inlist = true;
                                    }
                                    else
                                    {
                                        if (Inlist)
                                        {
                                            switch (e.Name)
                                            {
                                                case "ZONE_X":
                                                    thisOCRseg.Region.X = int.Parse(e.InnerText);
                                                    break;
                                                case "ZONE_Y":
                                                    thisOCRseg.Region.Y = int.Parse(e.InnerText);
                                                    break;
                                                case "ZONE_W":
                                                    thisOCRseg.Region.Width = int.Parse(e.InnerText);
                                                    break;
                                                case "ZONE_H":
                                                    thisOCRseg.Region.Height = int.Parse(e.InnerText);
                                                    break;
                                                case "OCR_CHARS":
                                                    thisOCRseg.CharCount = int.Parse(e.InnerText);
                                                    break;
                                                case "OCR_FIELD_TYPE":
                                                    thisOCRseg.FieldType = int.Parse(e.InnerText);
                                                    break;
                                                case "OCR_DATA_TYPE":
                                                    thisOCRseg.DataType = (OCRDataTypes)int.Parse(e.InnerText);
                                                    break;
                                                case "OCR_AUTOCORRECT":
                                                    thisOCRseg.Autocorrect = bool.Parse(e.InnerText);
                                                    break;
                                                case "OCR_USE_FULL_PAGE":
                                                    if (Strings.CInt(e.InnerText, 0) > 0)
                                                    {
                                                        thisOCRseg = null;
                                                        Inlist = false;
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                                // A finished zone is added once per field and the variable is
                                // cleared, so the next field starts with no zone.
                                if (thisOCRseg != null)
                                {
                                    ocrRegions.Add(thisOCRseg);
                                    thisOCRseg=null;

                                }

                            }
                        }
                        // run once
                        if (Flag.Contains("m") && !Flag.Contains("aws"))
                            LongRunning = false;

                    }

                    

                    WriteLog("Input: " + _in);
                    WriteLog("Output: " + _out);
                    WriteLog("Flags: " + Flag);

                    {
                        // _elapsed counts waiting time in 50 ms steps. The error path below also
                        // uses it, setting it to _timeout to end the loop.
                        var _timeout = 20000; // 20 seconds
                        var _elapsed = 0;

                        {
                            // Zone and autorotate runs write to this temp path first, and the
                            // result is moved to the real output afterwards.
                            var _localout = Files.TempFileExt(_out,"Brightwater Labs");
                            WriteLog("Temp: " + _localout);

                            var KeepGoing = File.Exists(_in);

                            if (!KeepGoing)
                            {
                                WriteLog("Cannot find file: " + _in, DiagLevel.Error);

                            }

                            // When the named input is missing, the same name with a .pdf extension
                            // in the same folder is tried, so scan.tif falls back to scan.pdf. If
                            // neither exists, the loop below never runs and no pipe line is read.
                            if (!KeepGoing)
                            {
                                _in = Path.Combine(Path.GetDirectoryName(_in),Files.GetFileNameNoExt(_in)+ ".pdf");
                                KeepGoing = File.Exists(_in);
                                if (!KeepGoing)
                                {
                                    WriteLog("Also cannot find file: " + _in, DiagLevel.Error);

                                }

                            }

                            string line = string.Empty;


                            // Disposing the reader when the loop ends also disposes the pipe
                            // stream it wraps.
                            using (StreamReader reader = new StreamReader(_pipeIn))
                            {
                                while (KeepGoing)
                                {

                                    line = reader.ReadLine();


                                    // STOP ends the loop after a short sleep, and START runs a job
                                    // with the current paths. A line in input|output form replaces
                                    // both paths and runs a job straight away. Any other line is
                                    // skipped: continue applies to the enclosing while loop, so no
                                    // job starts.
                                    switch (line)
                                    {
                                        case _msgStop:
                                            KeepGoing = false;
                                            break;
                                        case _msgStart:
                                            KeepGoing = true;
                                            break;
                                        default:
                                            if (line.Contains("|"))
                                            {
                                                string[] locs = line.Split('|');
                                                _in = locs[0];
                                                _out = locs[1];
                                            }
                                            else
                                            {
                                                continue;
                                            }
                                            break;
                                    }

                                    if (!KeepGoing)
                                    {
                                        Thread.Sleep(10);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The resolution is applied before each job, so values
                                            // from the job file hold for every input handled in
                                            // this run.
                                            imgOCR.SetPDFResolution(_pdfX, _pdfY);
                                            // Waits up to 20 seconds for the input to appear,
                                            // logging at the start and again at 10 seconds, then
                                            // waits briefly for any writer to release the file.
                                            while (!File.Exists(_in) && _elapsed <= _timeout) // wait for the file to exist
                                            {
                                                if (_elapsed == 0)
                                                    WriteLog("Waiting for Document");

                                                Thread.Sleep(50);
                                                _elapsed += 50;
                                                if (_elapsed == _timeout / 2)
                                                    WriteLog("Timeout at 50%", DiagLevel.Warning);
                                            }

                                            Files.WaitForFileInUse(_in, 1000, 50);

                                            // On timeout the output is signalled, and break leaves
                                            // the while loop, which ends the worker. Otherwise the
                                            // counter is reset for the next job.
                                            if (_elapsed >= _timeout)
                                            {
                                                WriteDoneSignal(_out);
                                                break;
                                            }
                                            else
                                                _elapsed = 0;

                                            // Letters are matched as substrings of the whole flag
                                            // string, and -aws skips this block entirely. Each
                                            // option is set both on and off because one editor
                                            // serves every job in this run, and a value left from
                                            // an earlier job would otherwise carry over.
                                            if (!Flag.Contains("aws"))
                                            {
                                                if (Flag.Contains("r"))
                                                {
                                                    WriteLog("Autorotate Enabled");
                                                    imgOCR.AutoRotate = true;
                                                }
                                                else
                                                {
                                                    imgOCR.AutoRotate = false;
                                                }

                                                if (Flag.Contains("p"))
                                                {
                                                    WriteLog("PDF/A Output");
                                                    imgOCR.PDFA = true;
                                                }
                                                else
                                                {
                                                    imgOCR.PDFA = false;
                                                }

                                                // enable MRC - and stuff
                                                if (Flag.Contains("c"))
                                                {
                                                    WriteLog("MRC Compression Enabled");
                                                    imgOCR.EnableMRC = true;

                                                }
                                                else
                                                {
                                                    imgOCR.EnableMRC = false;
                                                }

                                                if (Flag.Contains("b"))
                                                {
                                                    WriteLog("Binarize Images Enabled");
                                                    imgOCR.Binarize = true;

                                                }
                                                else
                                                {
                                                    imgOCR.Binarize = false;
                                                }

                                                if (Flag.Contains("f"))
                                                {
                                                    WriteLog("Fast OCR Mode");
                                                    imgOCR.FastOCR = true;
                                                }
                                                else
                                                {
                                                    imgOCR.FastOCR = false;
                                                }

                                                if (!Flag.Contains("o"))
                                                {
                                                    // Zone OCR needs both zz and a in the flags and no
                                                    // o. Once set, zoneMode stays true for later jobs in
                                                    // this run.
                                                    if (Flag.Contains("zz") && Flag.Contains("a"))
                                                    {
                                                        zoneMode = true;
                                                    }
                                                }
                                            }

                                            var sw = System.Diagnostics.Stopwatch.StartNew();


                                            if (zoneMode)
                                            {

                                                WriteLog("Zone mode");
                                                imgOCR.ZoneMode = zoneMode;
                                                imgOCR.Zones = ocrRegions;
                                                imgOCR.OCRImage(_in, _localout, oemLang);
                                            }
                                            else
                                            {
                                                imgOCR.ZoneMode = false;

                                                // With rr, this branch autorotates into the temp
                                                // file instead of running OCR. Otherwise OCR writes
                                                // straight to the output, and with s the output name
                                                // first takes the text extension. Because flags are
                                                // matched as substrings, -aws contains s and so also
                                                // takes this rename.
                                                if (Flag.Contains("rr"))
                                                {
                                                    WriteLog("Autorotating");
                                                    imgOCR.AutoRotateFile(_in, _localout);
                                                }
                                                else
                                                {
                                                    if (Flag.Contains("s"))
                                                    {
                                                        _out = FileTypes.SetType(_out, _textExt);
                                                    }
                                                    WriteLog("Starting OCR");
                                                    imgOCR.OCRImage(_in, _out, oemLang);

                                                }
                                            }
                                            sw.Stop();

                                            WriteLog("Completed In: " + sw.ElapsedMilliseconds+"ms");
                                            // rename files
                                            if (File.Exists(_localout))
                                            {
                                                Files.Move(_localout, _out,true,false,true);
                                                var _localtxt = FileTypes.SetType(_localout, _textExt);
                                                if (File.Exists(_localtxt))
                                                {
                                                    Files.Move(_localtxt, FileTypes.SetType(_out, _textExt), true,false,true); // brute force this
                                                }
                                            }

                                            // no additional autorotate pass - so we need to make sure the output exists
                                            if (!imgOCR.AutoRotate)
                                            {
                                                // An empty output is created only when its folder
                                                // exists, and the completion signal follows. With
                                                // AutoRotate on, neither step runs here.
                                                if (!File.Exists(_out) && Directory.Exists(Path.GetDirectoryName(_out)))
                                                {
                                                    // file does not exist
                                                    File.WriteAllText(_out, "");
                                                }

                                                WriteDoneSignal(_out);
                                            }

                                            // The d flag deletes the input and the temp file once
                                            // the job has been handled.
                                            if (Flag.Contains("d"))
                                            {
                                                Files.Delete(_in, true, false, 2000);
                                                Files.Delete(_localout, true, false, 2000);

                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog("Error: " + ex.Message, DiagLevel.Verbose);
                                            // Signal the task and move on.
                                            WriteDoneSignal(_out);
                                            // Setting the counter to the timeout makes the check
                                            // below end the loop after an error, even in
                                            // long-running mode.
                                            _elapsed = _timeout;
                                        }

                                        if (_elapsed >= _timeout || !LongRunning)
                                        {
                                            WriteLog("Processing Complete");
                                            KeepGoing = false;
                                        }

                                    }
                                }
                            }

                        }
                    }

                }
            }
            catch (Exception ex)
            {
                WriteLog("Error: " + ex.Message);
                // Uses the output path from the command line, not any path received later over the
                // pipe.
                WriteDoneSignal(_lastOutFile);
            }
            finally
            {
                WriteLog("Shutting down OCR thread");
                // The field is tested rather than imgOCR, so shutdown does not create an engine
                // only to dispose it.
                if (_imgOCR != null)
                    imgOCR.Dispose();
            }

        }
    }
}
