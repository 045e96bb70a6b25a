/*
 * Classifies file names by extension against comma-separated lowercase extension lists held in
 * string constants. IsInType is the core matcher: it pulls the extension out of a name with
 * GetFileExtension and compares it with each list entry, also accepting the first three letters of
 * a longer extension. GetFileType runs the lists in a fixed order and maps the first hit to a
 * DocFileTypes value, which IsMultiPage then reads. IsInMask chooses between this extension
 * matching and wildcard masks resolved through a folder search, and SearchExclude decides which
 * names a search skips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Simple.FileFunctions
{
    public static class FileTypes
    {
        /// <summary>
        /// Values start at PDF = 0 and count up in declaration order, so inserting a member shifts
        /// the numeric value of every member after it; new members belong at the end.
        /// </summary>
        public enum DocFileTypes
        {
            PDF = 0,
            PDFA,
            TIFF,
            JPEG,
            JP2,
            GIF,
            PNG,
            BMP,
            WMF,
            EMF,
            PSD,
            WBMP,
            TLA,
            PCD,
            PCX,
            TGA,
            HEIF,
            HEIC,
            DWG,
            DCM,
            RAW,
            IMAGE,
            OFFICE,
            TEXT,
            AUDIO,
            VIDEO,
            WEB,
            OTHER,
            NONE
        }

        /// <summary>
        /// Extension lists are lowercase, comma-separated and dot-free; IsInType also splits on ';'
        /// when a list contains one, and accepts entries written as "*.ext".
        /// </summary>
        public const string TypeTextSave = "pdf,doc,ppt,xls,htm,rtf";
        public const string TypeImage = "jpg,jp2,jpe,gif,png,bmp,tif,ico,wbmp,tla,pcd,pcx,tga,heif,heic,emf,raw,raf,dcm,cr2,nef,arw";
        public const string TypeSinglePage = "jpg,jp2,jpe,gif,png,wbmp,tla,pcd,pcx,tga,heif,heic,emf,psd,raw,raf,dcm";  // tiff must be a special case, use TypeMultiFrame for multipage
        public const string TypeMultiFrame = "tif,pdf,dwg,doc,ppt,xls";
        public const string TypeAccess = "mdb,acc";
        public const string TypeOffice = "doc,xls,ppt,mpp,vsd,dwg";
        public const string TypePDF = "pdf";
        public const string TypeTIFF = "tif";
        public const string TypePNG = "png";
        public const string TypeGIF = "gif";
        public const string TypeBMP = "bmp";
        public const string TypeJPEG = "jpg,jpe";
        public const string TypeWMF = "wmf";
        public const string TypeEMF = "emf";
        public const string TypePSD = "psd";
        public const string TypeWBMP = "wbmp";
        public const string TypeTLA = "tla";
        public const string TypePCD = "pcd";
        public const string TypePCX = "pcx";
        public const string TypeTGA = "tga";
        public const string TypeJP2 = "jp2";
        public const string TypeHEIF = "heif,heic";
        public const string TypeTXT = "txt";
        public const string TypeDWG = "dwg";
        public const string TypeRAW = "dng,crw,dng,gpr,dcr,rwl,mrw,nrw,srf,raw,raf,nef";
        public const string TypeDCM = "dcm";
        public const string TypePDFConvertible = "doc,xls,ppt,htm,txt,mht,rtf,xml";
        public const string TypeWeb = "htm,xml,pdf,asp,php,odt,ods,odp,odg,odf,php,xps";
        public const string TypeTextView = "txt,csv,tsv,idx,log,aud,xml,json";
        public const string TypeAudio = "mp3,wav,mid,fla,m4a";
        public const string TypeVideo = "avi,mov,mp4,rm,asf,wmv,mpg";
        public const string TypeConfig = "sic,xml,tmp";
        public const string TypeEXE = "exe,vbs,bat";
        /// <summary>
        /// Built by compile-time concatenation, so the TypeImage entries come first and a comma
        /// joins them to the extra pdf and office entries.
        /// </summary>
        public const string TypeViewable = TypeImage + ",pdf,doc,xls,ppt,mpp,vsd,dwg";
        public const string TypeWebViewable = TypeWeb + ",txt,csv,tsv,idx,log,aud,xml,json,mp3,wav,mid,fla,m4a,avi,mov,mp4,rm,asf,wmv,mpg,doc,xls,ppt,mpp,vsd,dwg";

        /// <summary>
        /// Returns true when the extension of fName matches any entry of any list in fTypes. Null
        /// or empty names return false.
        /// </summary>
        public static bool IsInType(string fName, params string[] fTypes)
        {
            if (string.IsNullOrEmpty(fName))
                return false;

            // When GetFileExtension finds nothing, the whole name is compared, so a bare extension
            // such as "PDF" also matches; the value is lowercased before comparing.
            string ext = GetFileExtension(fName);
            if (ext.Length == 0)
                ext = fName;
            ext = ext.ToLower();

            string[] typeList;
            foreach (string fType in fTypes)
            {
                // Each list is split on ';' if it has one, otherwise on ',', so a mask list like
                // "*.pdf;*.tif" and a list like "pdf,tif" both work; empty entries are dropped.
                if (fType.Contains(';'))
                    typeList = fType.ToLower().Split(Strings.StringArray(";"), StringSplitOptions.RemoveEmptyEntries);
                else
                    typeList = fType.ToLower().Split(Strings.StringArray(","), StringSplitOptions.RemoveEmptyEntries);

                foreach (string excType in typeList)
                {
                    // Matches both "pdf" and "*.pdf" against the extension pdf.
                    if (excType == ext || excType == "*." + ext)
                    {
                        return true;
                    }
                    else if (ext.Length >= 3)
                    {
                        // Extensions of three or more letters also match an entry equal to their
                        // first three letters: "tiff" matches "tif" and "jpeg" matches "jpe".
                        // Entries longer than three letters, such as "heic", still need an exact
                        // match.
                        if (ext.Substring(0, 3) == excType)
                        {
                            return true;
                        }
                    }
                    else if (ext == excType)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the lists in order and returns the first that matches, so order decides overlaps:
        /// "xml" is in both TypeTextView and TypeWeb and returns TEXT, and "emf", listed in
        /// TypeImage, returns IMAGE before the EMF test is reached. Specific image types must stay
        /// ahead of the TypeImage test. Anything unmatched, including null or empty names, returns
        /// OTHER.
        /// </summary>
        public static FileTypes.DocFileTypes GetFileType(string fName)
        {
            if (IsInType(fName, TypeTIFF))
                return DocFileTypes.TIFF;
            else if (IsInType(fName, TypePDF))
                return DocFileTypes.PDF;
            else if (IsInType(fName, TypeJPEG))
                return DocFileTypes.JPEG;
            else if (IsInType(fName, TypeJP2))
                return DocFileTypes.JP2;
            else if (IsInType(fName, TypeGIF))
                return DocFileTypes.GIF;
            else if (IsInType(fName, TypePNG))
                return DocFileTypes.PNG;
            else if (IsInType(fName, TypeBMP))
                return DocFileTypes.BMP;
            else if (IsInType(fName, TypeImage))
                return DocFileTypes.IMAGE;
            else if (IsInType(fName, TypeOffice))
                return DocFileTypes.OFFICE;
            else if (IsInType(fName, TypeAudio))
                return DocFileTypes.AUDIO;
            else if (IsInType(fName, TypeVideo))
                return DocFileTypes.VIDEO;
            else if (IsInType(fName, TypeTextView))
                return DocFileTypes.TEXT;
            else if (IsInType(fName, TypeWeb))
                return DocFileTypes.WEB;
            else if (IsInType(fName, TypeWMF))
                return DocFileTypes.WMF;
            else if (IsInType(fName, TypeEMF))
                return DocFileTypes.EMF;
            else if (IsInType(fName, TypePSD))
                return DocFileTypes.PSD;
            else if (IsInType(fName, TypeWBMP))
                return DocFileTypes.WBMP;
            else if (IsInType(fName, TypeTLA))
                return DocFileTypes.TLA;
            else if (IsInType(fName, TypePCD))
                return DocFileTypes.PCD;
            else
                return DocFileTypes.OTHER;
        }

        /// <summary>
        /// Returns the lowercased text after the last dot when that dot is past index 0, e.g.
        /// "Scan.TIF" gives "tif". Without such a dot, inputs of four characters or fewer come back
        /// unchanged and not lowercased, so "pdf" or ".pdf" are returned as given; longer inputs
        /// give empty. A null path throws.
        /// </summary>
        public static string GetFileExtension(string filePath)
        {
            int i = filePath.LastIndexOf(@".");
            if (i > 0)
            {
                return filePath.Substring(i + 1).ToLower();
            }
            else if (filePath.Length <= 4)
                return filePath;
            return string.Empty;
        }

        /// <summary>
        /// Return whether this is a PDF
        /// </summary>
        public static bool IsPDF(string filePath)
        {
            // Matches any path ending in the letters pdf regardless of case, with or without a dot
            // before them.
            return filePath.ToLower().EndsWith(TypePDF);
        }

        public static bool IsTIFF(string filePath)
        {
            // Accepts both "tif" and "tiff" endings case-insensitively; a null path throws.
            return filePath.ToLower().EndsWith(TypeTIFF) || filePath.ToLower().EndsWith("tiff");
        }

        /// <summary>
        /// Plain mode matches only the txt list; includeAll widens it to TypeTextView, adding csv,
        /// log, json, xml and the rest.
        /// </summary>
        public static bool IsText(string filePath, bool includeAll = false)
        {
            if (includeAll)
                return IsInType(filePath, FileTypes.TypeTextView);
            return IsInType(filePath, FileTypes.TypeTXT);
        }

        /// <summary>
        /// Extension method that replaces everything after the last dot past index 0 with fileExt,
        /// or appends a dot and fileExt when there is none: "scan.tif" with "txt" gives "scan.txt",
        /// and "readme" gives "readme.txt". fileExt is expected without a leading dot.
        /// </summary>
        public static string SetType(this string filePath, string fileExt)
        {
            // get rid of existing extension and set extension to new type
            int i = filePath.LastIndexOf(@".");
            string s = string.Empty;
            if (i > 0)
            {
                s = filePath.Substring(0, i) + "." + fileExt;
            }
            else
            {
                s = filePath + "." + fileExt;
            }
            return s;
        }

        /// <summary>
        /// Only TIFF, PDF and PDFA count as multi-page; every other value, OFFICE included, returns
        /// false.
        /// </summary>
        public static bool IsMultiPage(FileTypes.DocFileTypes fType)
        {
            if (fType == DocFileTypes.TIFF || fType == DocFileTypes.PDF || fType == DocFileTypes.PDFA)
                return true;

            return false;
        }

        /// <summary>
        /// Return whether this file can contain more than one image
        /// </summary>
        public static bool IsMultiPage(string filePath)
        {
            // Goes through GetFileType, so "x.tiff" maps to TIFF and counts as multi-page, while
            // "x.doc" maps to OFFICE and does not.
            var ft = FileTypes.GetFileType(filePath);
            return FileTypes.IsMultiPage(ft);
        }

        /// <summary>
        /// Public, mutable list of names that IsInMask rejects; entries must be lowercase because
        /// the name is lowercased before the lookup.
        /// </summary>
        public static List<string> SkipFiles = new List<string>() { "thumbs.db", "desktop.ini" };

        /// <summary>
        /// Returns true when a file should be left out of a search: one named thumbs.db, or one
        /// whose extension is not in ExtensionList. GetFileName only finds a name after a folder
        /// separator, so a bare "thumbs.db" falls through to the extension test instead.
        /// </summary>
        public static bool SearchExclude(string filePath, string ExtensionList)
        {
            if (Files.GetFileName(filePath).ToLower() == "thumbs.db")
            {
                // skip thumbs.db file automatically
                return true;
            }
            else if (!IsInType(filePath, ExtensionList))
            {
                // skip if extension is not in the extension list
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares lowercased Path.GetExtension values, dot included, with the first path's. The
        /// list must hold at least one item, since indexing [0] on an empty list throws.
        /// </summary>
        public static bool AllSameType(List<string> filePaths)
        {
            var firstExt = Path.GetExtension(filePaths[0]).ToLower();
            foreach (var file in filePaths)
            {
                if (Path.GetExtension(file).ToLower() != firstExt)
                    return false;
            }

            return true;
        }

        #region IsInMask

        /// <summary>
        /// A fileTypes value with no dot, such as "pdf,tif", is treated as an extension list and
        /// handed to IsInType. A value with dots is treated as ';'-separated wildcard masks: txt
        /// files and SkipFiles names are rejected, a leading "*" or "*.*" accepts everything, and
        /// otherwise the result is whether Folders.GetFiles, given the combined path and the masks,
        /// returns that path, compared ignoring case.
        /// </summary>
        public static bool IsInMask(string fileName, string folderPath, string fileTypes, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            if (!fileTypes.Contains(@"."))
                return IsInType(fileName, fileTypes);

            if (IsText(fileName)) return false;

            if (SkipFiles.Contains(fileName.ToLower())) return false;

            var masks = fileTypes.Split(';');
            if (masks[0] == "*" || masks[0] == "*.*") return true;

            var fullName = Path.Combine(folderPath, fileName);
            return Folders.GetFiles(fullName, masks, searchOption).ToList().Contains(fullName, StringComparer.OrdinalIgnoreCase);
        }

        #endregion IsInMask
    }


}
