// The product's file-worker base class (Simple.FileFunctions.FileBase), as far as 006 calls it:
// naming settings, PDF resolution, compression choices, the processing log and the last error.
// 004 holds a fuller copy of this class (004_SimpleOCRFineReader/src/FileBase.cs, namespace
// Simple.OCR.FineReader); the two are the same class under two names.
using System;
using System.IO;

namespace Simple.FileFunctions
{
    public abstract class FileBase
    {
        public enum CompressionType { None, Group4, LZW, JPEG, JPEG7, J2000 };
        public enum ConvertOption { Auto, BlackAndWhite, Color, Grayscale, None };

        public int JpegQuality = 100;
        public int PDFXResolution = 300;
        public int PDFYResolution = 300;
        public ConvertOption ColorConvert = ConvertOption.None;
        public bool AutoBinarize = true;
        public CompressionType BWCompression = CompressionType.Group4;
        public CompressionType ColorCompression = CompressionType.JPEG;

        public Log ProcLog = new Log();
        public Exception LastException;
        public string LogSegment = "";

        public int FileNumberLength { get; set; } = 4;
        public bool NumberFirstFile { get; set; }
        public string FileSeparator { get; set; } = "_";
        /// <summary>The default page separator is character 12, the form feed.</summary>
        public string PageSeparator { get; set; } = ((char)12).ToString();
        public string StatusMessage { get; set; } = string.Empty;
        public bool CancelCurrentOp { get; set; }

        public virtual void New() { }

        public virtual void SetJpegQuality(int NewValue, int BWCompType, int ColorCompType)
        {
            JpegQuality = NewValue;
            BWCompression = (CompressionType)BWCompType;
            ColorCompression = (CompressionType)ColorCompType;
        }

        public virtual void SetPDFResolution(int xres, int yres)
        {
            PDFXResolution = xres;
            PDFYResolution = yres;
        }

        public virtual void SetColorConvertOption(int ColorConvertSetting)
        {
            ColorConvert = (ConvertOption)ColorConvertSetting;
        }

        /// <summary>
        /// The processing log file. LogSegment is inserted before the extension: "logs\run.txt"
        /// with segment "A" becomes "logs\run_A.txt". An empty path stops file logging.
        /// </summary>
        public string LogFile
        {
            get { return ProcLog.LogFile; }
            set
            {
                ProcLog.LogFile = value;
                if (string.IsNullOrEmpty(value)) { return; }
                if (!string.IsNullOrEmpty(LogSegment))
                {
                    ProcLog.LogFile = Path.Combine(Path.GetDirectoryName(value), Path.GetFileNameWithoutExtension(value) + "_" + LogSegment + Path.GetExtension(value));
                }
            }
        }
    }

    /// <summary>One page (frame) of one file.</summary>
    public class FileFramePair
    {
        public FileFramePair(string fileName, int frame)
        {
            FileName = fileName;
            Frame = frame;
        }

        public string FileName { get; set; }
        public int Frame { get; set; }
    }
}
