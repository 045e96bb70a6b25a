// Stands in for the product's image-file library (Simple.ImageEdit.FileClient), not in the repo:
// the worker the COM FileClient hands its file operations to. Naming, resolution, compression and
// the processing log come from FileBase; the TIFF/PDF, image, OCR and PDF-form operations belong to
// later issues and throw until then.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Atalasoft.Imaging.Codec;
using Simple.FileFunctions;

namespace Simple.ImageEdit
{
    public class FileClient : FileBase
    {
        private static Exception Later(string job)
        {
            return new NotImplementedException(job + ": a later issue.");
        }

        /// <summary>When set, text is not extracted from PDFs as pages are opened.</summary>
        public bool DisableExtract { get; set; }
        public bool UseAdvancedPDFDecoder { get; set; }
        public string PdfPassword { get; set; } = string.Empty;

        public void SetLicenseKeys() { AtalasoftLicensing.Ensure(); }

        public string PasswordBox(string prompt, string defaultValue) { throw Later("Password box"); }

        // TIFF/PDF file operations
        public int GetPageCount(string SourceFile) { throw Later("Page count"); }
        public int GetPageCount(FileStream fs) { throw Later("Page count"); }
        public int GetColorDepth(string SourceFile) { throw Later("Colour depth"); }
        public bool AppendFiles(string SourceFile, string DestFile) { throw Later("Append files"); }
        public bool ExportSelectedFiles(string[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals) { throw Later("Export files"); }
        public bool ExportSelectedFrames(FileFramePair[] SourceFiles, string DestFile, bool Overwrite, bool RemoveOriginals) { throw Later("Export pages"); }
        public bool ConvertTiffFile(string SourceFile, string DestFile) { throw Later("Convert TIFF"); }
        public bool ConvertFiles(string[] SourceFiles, string FileType) { throw Later("Convert files"); }
        public void ConvertFilesToPDF(string[] SourceFiles, bool Delete) { throw Later("Convert to PDF"); }
        public string[] SplitFile(string SourceFile, string DestFile, string Separator = "_", int PageNumberLength = 4, int FileSize = 1) { throw Later("Split file"); }
        public string[] SplitFile(string SourceFile, string DestFile, bool RemoveSource, int FileSize) { throw Later("Split file"); }
        public bool SplitFileInTwo(string SourceFile, string DestFile, int PageNumber) { throw Later("Split file"); }
        public bool MergeFile(string[] SourceFiles, string DestFile, bool RemoveSource = true, bool MergeText = false) { throw Later("Merge files"); }
        public bool InsertPages(string SourceFile, string DestFile, int InsertBeforePage, bool ReplacePage = false) { throw Later("Insert pages"); }
        public bool DeletePages(string SourceFile, int[] Pages) { throw Later("Delete pages"); }
        public bool ReplacePDFPage(string SourceFile, string DestFile, int InPageNumber, int OutPageNumber) { throw Later("Replace PDF page"); }
        public bool SaveTiffPage(string SourceFile, string DestFile, int PageNumber, int NewDPIX = 0, int NewDPIY = 0, bool ConvertPages = false) { throw Later("Save TIFF page"); }
        public bool SavePDFPage(string SourceFile, string DestFile, int PageNumber) { throw Later("Save PDF page"); }
        public bool SaveImageAs(string SourceFile, string DestFile, int PageNumber) { throw Later("Save image"); }
        public bool SavePagesAs(string SourceFile, string DestFile, int[] PageNumbers) { throw Later("Save pages"); }
        public bool IsNativePDFPage(string FileName, int PageNum) { throw Later("Native PDF pages"); }
        public string FixPDF(string FileName, string FixedFileName) { throw Later("Repair PDF"); }
        public void PrintPDF(string FileName, bool ShowDialog) { throw Later("Print PDF"); }
        public void SetPDFDisplayOutline(bool Show, string FileName) { throw Later("PDF outline"); }
        public string GetPDFText(string SourceFile, string DestFile, bool UseUnicode, bool Append, string PageSeparator, int PageNumber) { throw Later("PDF text"); }
        public bool HasTextLayer(string FileName) { throw Later("PDF text"); }
        public string GetPDFFormField(string FileName, string FieldName) { throw Later("PDF form fields"); }
        public string SetPDFFormField(string FileName, string[] FieldNames, string[] FieldValues) { throw Later("PDF form fields"); }
        public ImageDecoder GetImageDecoder(string FilePath) { throw Later("Image decoders"); }
        public ImageEncoder GetImageEncoder(string FilePath) { throw Later("Image encoders"); }

        // Tags
        public void SetTagFlag(bool AllFixedStrings) { throw Later("Tags"); }
        public string ReplaceTags(string Value, string FileName) { throw Later("Tags"); }

        // Image processing
        public void ProcessFile(string FileName, bool Despeckle, bool Deskew, int Rotate, bool BlackBorder, bool HolePunch, bool AutoRotate, bool Invert, string OutFile, bool Recompress, bool Resample, int Resize) { throw Later("Image processing"); }
        public void AutoRotate(string FileName) { throw Later("Auto-rotation"); }
        public void RotateEvenOdd(string SourceFile, bool EvenPages, bool OddPages, int Angle) { throw Later("Rotation"); }
        public void CropImage(string SourceFile, string DestFile, Rectangle Region, int Page, bool Binarize) { throw Later("Crop"); }
        public void BurnAnnotations(string FileName, bool AddDemo) { throw Later("Burn annotations"); }
        public void ImprintImage(string FileName, string Imprint, int StartPage, int EndPage, Point Position, int FontSize, string Font, bool BottomRight, int PageLength, string Separator, bool Background, bool Annotation, bool PageNumbers, bool Bold, bool Italic, double Opacity, int Rotation) { throw Later("Imprint"); }

        // OCR worker and text positions
        public void StartOCR(string SourceFile, string DestFile, bool FullPage, bool RotateOnly, string Args, bool Detect, bool Cloud) { throw Later("OCR"); }
        public void StopOCR() { throw Later("OCR"); }
        public TimeSpan? OcrProcessorTime(bool FullPage, bool RotateOnly, bool ZoneMode) { throw Later("OCR"); }
        public List<RectangleF> FindAllTextBoundingBoxes(string SourceFile, string Text) { throw Later("Zone registration"); }
        public List<RectangleF> FindAllTextBoundingBoxes(string SourceFile, Func<string, bool> Matches) { throw Later("Zone registration"); }
        public List<RectangleF> GetIntersectingRectangles(List<RectangleF> Words, RectangleF Region) { throw Later("Zone registration"); }
        public string MatchZoneToText(string SourceFile, int Page, int X, int Y, int W, int H, int XRes, int YRes) { throw Later("Zone matching"); }
    }
}
