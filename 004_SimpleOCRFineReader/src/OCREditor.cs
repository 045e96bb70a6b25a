/*
 * Runs OCR, auto-rotation and re-encoding over image and PDF files through the Atalasoft imaging
 * toolkit, with an ABBYY engine that the OCREngine property builds lazily, only when FineReader is
 * selected and its Bin64 files exist. OCRImages is the main path. It opens an OCRImageSource over
 * the inputs, sets the engine profile and languages, and writes a temp file through a
 * PdfTranslator, the engine's own format translation or a plain-text join of page results, then
 * moves that file over the output. Zone mode replaces whole-page text with per-zone ICR
 * recognition keyed by each zone's index. Auto-rotation hooks the engine's preprocessing events to
 * capture the corrected page, compares it with the input to find the turn, and for PDF to PDF only
 * changes page rotation values. Profile, language, event handlers and the cached cleaned page
 * persist across calls, so set options before SetOCRMode, call SetOCRMode before recognition, and
 * call Dispose to shut the engine down.
 */
using Simple.FileFunctions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Jpeg2000;
using Atalasoft.Imaging.Codec.Pdf;
using Atalasoft.Ocr;
using Atalasoft.Ocr.Abbyy;
using System.Drawing;

using Simple.OCR;
using Simple.Functions.Management;
using Atalasoft.Imaging.ImageProcessing.Document;

namespace Simple.OCR.FineReader
{
    /// <summary>
    /// Members used here but not declared, such as StartProgress, EndProgress, CancelCurrentOp,
    /// StatusMessage, ColorCompression, BWCompression, ColorConvert, JpegQuality and HandleErr,
    /// come from FileBase. Dispose shuts the engine down and releases the stream, the image source
    /// and the cleaned-page copies.
    /// </summary>
    public class OCREditor : FileBase, IDisposable
    {
        #region " Public Members "

        /// <summary>
        /// Tesseract is the default, but the OCREngine property only builds an engine for
        /// FineReader, so with this or any other non-FineReader value OCREngine stays null.
        /// </summary>
        private OCREngines _ActiveEngine = OCREngines.Tesseract;
        public OCREngines ActiveEngine
        {
            get { return this._ActiveEngine; }
            set { this._ActiveEngine = value; }
        }

        #endregion

        #region " Private Members "

        private const string procMod = "OCR";

        /// <summary>
        /// Image source of the current OCRImages call. OCRToPDF, OCRFineReader and OCRTextFile read
        /// their pages from it, and Close disposes it again.
        /// </summary>
        private OCRImageSource iSource;
        private AutoRotateImageSource rSource;
        /// <summary>
        /// Output stream opened by OCRToPDF or OCRFineReader. Those methods dispose it in their
        /// finally blocks, and Close disposes whatever it still refers to.
        /// </summary>
        private FileStream fsOut;
        private OcrPage _LastOCRPage;
        private AtalaImage _LastOCRImage;
        /// <summary>
        /// True while OCRBatch or AutoRotateBatch runs. OCRImages and AutoRotateFile then leave
        /// StartProgress and EndProgress to the batch method.
        /// </summary>
        private bool _batchMode;

        private PdfDecoder _decPDF;
        private TiffDecoder _decTIFF;
        private JpegDecoder _decJPEG;
        private Jp2Decoder _decJPEG2000;
        private GifDecoder _decGIF;
        private PngDecoder _decPNG;
        private BmpDecoder _decBMP;
        private PcxDecoder _decPCX;
        private TgaDecoder _decTGA;
        private WmfDecoder _decWMF;
        private EmfDecoder _decEMF;
        private PsdDecoder _decPSD;
        private WbmpDecoder _decWBMP;
        private TlaDecoder _decTLA;
        private PcdDecoder _decPCD;

        private Atalasoft.Imaging.Codec.Pdf.PdfEncoder _encPDF;
        private TiffEncoder _encTIFF;
        private JpegEncoder _encJPEG;
        private Jpeg2000Encoder _encJPEG2000;
        private GifEncoder _encGIF;
        private PngEncoder _encPNG;
        private BmpEncoder _encBMP;
        private PcxEncoder _encPCX;
        private TgaEncoder _encTGA;
        private WmfEncoder _encWMF;
        private EmfEncoder _encEMF;
        private PsdEncoder _encPSD;
        private WbmpEncoder _encWBMP;
        private TlaEncoder _encTLA;

        private PdfTranslator _pdfTrans = new PdfTranslator();

        /// <summary>
        /// Page last assessed by ForRecognition, compared by reference. The same AtalaImage object
        /// is assessed once, while a different object with identical pixels is assessed again.
        /// </summary>
        private AtalaImage _judgedPage;
        /// <summary>
        /// Cleaned version of _judgedPage, or null when the cleaner kept the page as it was. It is
        /// never handed to the engine directly, only cloned.
        /// </summary>
        private AtalaImage _cleanedPage;
        /// <summary>
        /// Every clone ForRecognition has handed to the engine since the last ReleaseCleanedPages.
        /// They are disposed together there, not one by one.
        /// </summary>
        private readonly List<AtalaImage> _cleanedHandedOut = new List<AtalaImage>();

        /// <summary>
        /// True while engine_ImageTransformation and engine_ImageSendOff are attached to the
        /// engine. AutoRotateImage sets it and OCRImages clears it.
        /// </summary>
        private bool SendOffSubscribed;
        /// <summary>
        /// Set by engine_ImageSendOff. From then on engine_ImageTransformation gives the engine a
        /// small blank image instead of the page.
        /// </summary>
        private bool SentOff;
        /// <summary>
        /// Clone captured by engine_ImageTransformation during an AutoRotateImage run. It is
        /// returned to the caller, who owns it from then on.
        /// </summary>
        private AtalaImage RotatedPage;

        #endregion

        #region " OCR Engine "

        /// <summary>
        /// Check if all required installed files exist
        /// </summary>
        /// <param name="engine"></param>
        /// <returns></returns>
        public static bool EngineInstalled(OCREngines engine)
        {
            // Installation is judged only by FREngine.dll in the Bin64 folder next to this
            // assembly (the process file is the runtime's under Mono). Every other engine reports false.
            string fpath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            switch (engine)
            {
                case OCREngines.FineReader:

                    string bPath = Path.Combine(fpath, "Bin64");
                    if (File.Exists(Path.Combine(bPath, "FREngine.dll"))) return true;
                    
                    break;
                default:
                    break;

            }
            return false;
        }

        private OcrEngine _OCREngine;
        private AbbyyEngine _abbyy;
        /// <summary>
        /// Lazily built engine. Each get tries again while _OCREngine is still null, so a failed or
        /// skipped load is attempted again on the next access.
        /// </summary>
        private OcrEngine OCREngine
        {
            get
            {
                if (this._OCREngine == null)
                {
                    // AbbyyLoader is given the assembly's own folder. EngineInstalled looks for
                    // FREngine.dll in the Bin64 folder beneath it.
                    string mPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    try
                    {
                        // Any engine other than FineReader, or a missing FREngine.dll, skips
                        // creation entirely and leaves _OCREngine null.
                        if (this.ActiveEngine == OCREngines.FineReader && OCREditor.EngineInstalled(this.ActiveEngine))
                        {
                            ProcLog.Append("Loading ABBYY Engine from " + mPath, "", DiagLevel.Verbose);
                            AbbyyLoader abbyyLoader = new AbbyyLoader(mPath);
                            
                            if (abbyyLoader.Loaded)
                            {
                                // Subscribing only when the AbbyyEngine is created keeps
                                // CleanDarkBackground from being attached twice to the same
                                // engine.
                                if (this._abbyy == null)
                                {
                                    this._abbyy = new Atalasoft.Ocr.Abbyy.AbbyyEngine();
                                    this._abbyy.ImageIntroduction += CleanDarkBackground;
                                }

                                if (this._abbyy != null)
                                {
                                    ZoneMode = this._ZoneMode;
                                    this._OCREngine = _abbyy;
                                    ProcLog.Append("Loading ABBYY Engine Succeeded", "", DiagLevel.Verbose);
                                }
                                else 
                                {
                                    ProcLog.Append("ABBYY Engine is NULL!", "", DiagLevel.Verbose);
                                }
                            }
                            else
                            {
                                ProcLog.Append("Loading ABBYY Engine Failed!", "", DiagLevel.Verbose);
                            }
                           
                        }
                    }
                    catch (Exception ex)
                    {
                        // Load failures are passed to HandleErr, and the getter then returns
                        // whatever _OCREngine holds, which is null when the load did not finish.
                        HandleErr(ex, true, "Setup FineReader OCR Engine");
                    }
                }

                return this._OCREngine;
            }
        }

        #region "ZoneMode"

        private bool _ZoneMode;
        /// <summary>
        /// Read by SetOCRMode to pick the zone profile, and by OCRTextFile, which takes the zone
        /// path only when Zones is also non-empty. Change it before SetOCRMode for it to affect the
        /// profile.
        /// </summary>
        public bool ZoneMode
        {
            get { return this._ZoneMode; }
            set { this._ZoneMode = value; }
        }

        #endregion

        #region "Zones"

		/// <summary>
		/// These Zones are defined in the UI and
		/// used in ZoneMode to pass OCR information to the OCRService
		/// </summary>
		public List<Zone> Zones = new List<Zone>();

        #endregion

        #region "Set OCR Parameters"

        /// <summary>
        /// Chooses the ABBYY profile from ZoneMode, TextOutput, EnableMRC and FastOCR, then
        /// initializes the engine. Zone mode overrides the rest. Text output picks ExtraSpeed when
        /// fast and ExtraReading otherwise. Other output picks FastMRC or MRC when MRC is enabled,
        /// else DocumentConversion when fast and DocumentArchiving_Speed otherwise. Example:
        /// FastOCR true, EnableMRC false and PDF output give DocumentConversion. Set those flags
        /// before calling.
        /// </summary>
        public void SetOCRMode(bool TextOutput = false)
        {
            ProcLog.Append("Initializing OCR Engine", "", DiagLevel.Verbose);
            try
            {
                if (this.OCREngine != null)
                {
                    #region "Set ABBYY Mode"

                    // Profiles are only set on the ABBYY engine. Any other engine object goes
                    // straight to Initialize with its own settings.
                    if (this._abbyy != null)
                    {
                        //If in zone mode then override all configuration settings
                        if (this._ZoneMode)
                        {
                            this._abbyy.PredefinedProfile = PredefinedProfile.ExtraReading;
                            this._abbyy.RetainLayout = false;
                        }
                        else
                        {

                            //Text output uses the reading profiles
                            if (TextOutput)
                            {
                                //Override Profile for OCR By Image
                                if (this._FastOCR)
                                {
                                    this._abbyy.PredefinedProfile = PredefinedProfile.ExtraSpeed;
                                }
                                else
                                {
                                    this._abbyy.PredefinedProfile = PredefinedProfile.ExtraReading;
                                }
                            }
                            else
                            {
                                //Check For MCR
                                if (this._EnableMRC)
                                {
                                    if (this._FastOCR)
                                    {
                                        this._abbyy.PredefinedProfile = PredefinedProfile.FastMRC;
                                    }
                                    else
                                    {
                                        this._abbyy.PredefinedProfile = PredefinedProfile.MRC;
                                    }
                                }
                                else
                                {
                                    if (this._FastOCR)
                                    {
                                        this._abbyy.PredefinedProfile = PredefinedProfile.DocumentConversion;
                                    }
                                    else
                                    {
                                        this._abbyy.PredefinedProfile = PredefinedProfile.DocumentArchiving_Speed;
                                    }
                                }
                            }
                        }

                        //Set other Parameters
                        this._abbyy.ParallelProcessing = !this._ZoneMode;
                        // Barcode recognition follows the inverse of FastOCR, so fast runs skip
                        // it. Parallel processing is turned off in zone mode.
                        this._abbyy.RecognizeBarcodes = !this._FastOCR;

                    }


                    #endregion

                    // Initialize follows the profile assignment. OCRTextPage repeats the same
                    // pairing when it switches to ExtraReading.
                    this.OCREngine.Initialize();
                }
                else
                {
                    ProcLog.Append("OCR Engine Object Not Created.", "", DiagLevel.Verbose);
                }

            }
            catch (Exception ex)
            {
                // The failure is logged together with the engine's message and rethrown, so
                // callers such as OCRImages reach their own catch.
                ProcLog.Append("Error initializing ABBYY engine. ABBYY engine is not available in Cloud environments. " + ex.Message, "", DiagLevel.Verbose);
                throw ex;
            }


        }

        #region "Preprocessing"

        /// <summary>
        /// These six properties pass straight through to the engine's PreprocessingOptions and
        /// store nothing themselves, so they need OCREngine to be non-null. OCRToPDF also reads
        /// AutoRotate for the translator's page rotation.
        /// </summary>
        public bool AutoRotate
        {
            get { return this.OCREngine.PreprocessingOptions.AutoRotate; }
            set { this.OCREngine.PreprocessingOptions.AutoRotate = value; }
        }

        public bool Deskew
        {
            get { return this.OCREngine.PreprocessingOptions.Deskew; }
            set { this.OCREngine.PreprocessingOptions.Deskew = value; }
        }

        public bool Despeckle
        {
            get { return this.OCREngine.PreprocessingOptions.Despeckle; }
            set { this.OCREngine.PreprocessingOptions.Despeckle = value; }
        }

        public bool Binarize
        {
            get { return this.OCREngine.PreprocessingOptions.ToBilevel; }
            set { this.OCREngine.PreprocessingOptions.ToBilevel = value; }
        }

        public bool Invert
        {
            get { return this.OCREngine.PreprocessingOptions.Invert; }
            set { this.OCREngine.PreprocessingOptions.Invert = value; }
        }

        public bool Flip
        {
            get { return this.OCREngine.PreprocessingOptions.FlipLeftRight; }
            set { this.OCREngine.PreprocessingOptions.FlipLeftRight = value; }
        }

        #endregion

        #region "ABBY Settings"

        /// <summary>
        /// Only read by SetOCRMode for non-text, non-zone output, where it selects MRC or FastMRC.
        /// </summary>
        private bool _EnableMRC;
        public bool EnableMRC
        {
            get { return this._EnableMRC; }
            set { this._EnableMRC = value; }
        }

        /// <summary>
        /// Read in SetOCRMode for the profile and the barcode setting, and in OCRTextPage, where it
        /// suppresses the ExtraReading retry on empty pages.
        /// </summary>
        private bool _FastOCR;
        public bool FastOCR
        {
            get { return this._FastOCR; }
            set { this._FastOCR = value; }
        }

        /// <summary>
        /// Forces OCRToPDF onto the PdfTranslator path with a PDF/A-1b document. It also makes
        /// SetCompression use JPEG instead of JPEG 2000.
        /// </summary>
        private bool _PDFA;
        public bool PDFA
        {
            get { return this._PDFA; }
            set { this._PDFA = value; }
        }

        /// <summary>
        /// Defaults to the form-feed character (ASCII 12). OCRTextFile writes it on its own line
        /// after each result when there is more than one result, and strips it again to test
        /// whether any text is left.
        /// </summary>
        private string _PageBreak = ((char)12).ToString();
        public string PageBreak
        {
            get { return this._PageBreak; }
            // Assigned values go through Strings.ReplaceAscii before they are stored, so the
            // getter may return something other than what was set.
            set { this._PageBreak = Strings.ReplaceAscii(value); }
        }

        /// <summary>
        /// The setter updates _AbbyyFieldType only when the value changes. The default 0 already
        /// matches the initial Line border.
        /// </summary>
        private int _FieldType;
        public int FieldType
        {
            get { return this._FieldType; }
            set { if (this._FieldType != value)
                {
                    this._FieldType = value;
                    this._AbbyyFieldType = GetAbbyyFieldType(value);
                }
            }
        }

        private AbbyyTextBorder _AbbyyFieldType = AbbyyTextBorder.Line;
        /// <summary>
        /// Maps the numeric field types 0 to 6 onto ABBYY text borders. 7 and any other value,
        /// negatives included, give Line. Example: 2 gives Comb and 9 gives Line.
        /// </summary>
        private AbbyyTextBorder GetAbbyyFieldType (int fieldType)
        {

            AbbyyTextBorder fType = AbbyyTextBorder.Line;
            switch (fieldType)
            {
                case 0:
                    fType = AbbyyTextBorder.Line;
                    break;
                case 1:
                    fType = AbbyyTextBorder.Cell;
                    break;
                case 2:
                    fType = AbbyyTextBorder.Comb;
                    break;
                case 3:
                    fType = AbbyyTextBorder.Dash;
                    break;
                case 4:
                    fType = AbbyyTextBorder.Box;
                    break;
                case 5:
                    fType = AbbyyTextBorder.WordGap;
                    break;
                case 6:
                    fType = AbbyyTextBorder.Underline;
                    break;
                case 7:
                    fType = AbbyyTextBorder.Line;
                    break;
                default:
                    break;

            }
            return fType;
        }

        private int _CharCount;
        public int CharCount
        {
            get { return this._CharCount; }
            set { this._CharCount = value; }
        }

        #endregion

        #region "Language"

        /// <summary>
        /// Raw pipe-separated string from the last SetLanguage call. OCRToPDF compares it with
        /// "English" to choose its path, and OCRTextZones saves and restores it around the Digits
        /// pass.
        /// </summary>
        private string _LanguageString = "English";

        private CultureInfo _Language;
        /// <summary>
        /// Setting the culture also pushes it into the engine's RecognitionCulture, so the engine
        /// must exist.
        /// </summary>
        public CultureInfo Language
        {
            get { return this._Language; }
            set
            {
                this._Language = value;
                OCREngine.RecognitionCulture = _Language;
            }
        }

        /// <summary>
        /// Names are split on '|' and matched exactly against each supported culture's EnglishName,
        /// and unmatched names are dropped without notice. Example: "English|German" adds both
        /// cultures to the list, and Language ends on whichever of the two comes later in the
        /// engine's supported array. The ABBYY engine receives the whole list; other engines only
        /// get the single culture set through Language.
        /// </summary>
        public void SetLanguage(string LanguageString)
        {
            ProcLog.Append("Setting Language to " + LanguageString, "OCR", DiagLevel.Verbose);

            List<string> cultureNames = new List<string>(LanguageString.Split('|'));
            List<CultureInfo> recognitionCultures = new List<CultureInfo>();

            // GetSupportedLanguages goes through the OCREngine property, so the engine is built
            // here if nothing has accessed it yet.
            CultureInfo[] languages = GetSupportedLanguages();
            _LanguageString = LanguageString;
            foreach (CultureInfo language in languages)
            {
                if (cultureNames.Contains(language.EnglishName))
                {
                    Language = language;
                    recognitionCultures.Add(language);
                }
            }

            // Checks _OCREngine directly; by this point GetSupportedLanguages has already forced
            // the lazy build.
            if (this._OCREngine is AbbyyEngine)
            {
                AbbyyEngine abbyyEngine = (AbbyyEngine)this._OCREngine;
                abbyyEngine.RecognitionCulturesList = recognitionCultures;
            }
        }

        public CultureInfo[] GetSupportedLanguages()
        {
            return OCREngine.GetSupportedRecognitionCultures();
        }

        /// <summary>
        /// Returns the language names offered for the active engine. For FineReader they come from
        /// the engine itself and are the names SetLanguage matches.
        /// </summary>
        public List<string> GetLanguageList()
        {
            List<string> outputList = new List<string>();

            if (this.ActiveEngine == OCREngines.Tesseract)
            {
                outputList.Add("English");
                
                // Folder and file errors are swallowed, leaving at least "English" in the list.
                try
                {
                    string dictPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Dict");

                    if (Directory.Exists(dictPath))
                    {
                        // Each .wdc file name, without its extension, is added once. "English" is
                        // seeded first, so a file named English.wdc does not duplicate it.
                        foreach (string dictFilePath in Directory.GetFiles(dictPath, "*.wdc"))
                        {
                            string dictName = Path.GetFileNameWithoutExtension(dictFilePath);
                            if (!outputList.Contains(dictName))
                            { 
                                outputList.Add(dictName); 
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                
                // Relies on the enum's numeric values: CloudOCR and any member with a value at or
                // above it get the fixed six-name list without touching an engine.
                if (this.ActiveEngine >= OCREngines.CloudOCR)
                {
                    outputList.Add("English");
                    outputList.Add("French");
                    outputList.Add("German");
                    outputList.Add("Italian");
                    outputList.Add("Portugese");
                    outputList.Add("Spanish");
                }
                else
                {
                    // Other engines report their supported cultures by English name.
                    Array languages = this.GetSupportedLanguages();

                    foreach (CultureInfo language in languages)
                    {
                        outputList.Add(language.EnglishName);
                    }
                }

                
            }

            return outputList;
        }

        #endregion

        #endregion

        #endregion

        #region " Constructors "

        /// <summary>
        /// Every constructor sets up the codecs. The OCR engine itself is left for the first
        /// OCREngine access.
        /// </summary>
        public OCREditor()
        {
            InitializeCodecs();
        }

        public OCREditor(OCREngines EngineType)
        {
            ActiveEngine = EngineType;
            InitializeCodecs();
        }

        /// <summary>
        /// With InitEngine set, the engine is built and initialized at once, without SetOCRMode's
        /// profile choice. This needs an engine that OCREngine can build, such as an installed
        /// FineReader.
        /// </summary>
        public OCREditor(OCREngines EngineType, bool InitEngine)
        {
            ActiveEngine = EngineType;
            InitializeCodecs();
            if (InitEngine) OCREngine.Initialize();
        }

        #endregion

        #region " Control "

        /// <summary>
        /// Errors during engine shutdown are swallowed, and the finally block still releases the
        /// cleaned page copies, the image source and the stream.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (this._OCREngine != null)
                {
                    ProcLog.Append("Shutting Down OCR Engine", "OCR", DiagLevel.Verbose);
                    this._OCREngine.ShutDown();
                    this._OCREngine.Dispose();
                }
            }
            catch
            {
            }
            finally
            {
                ReleaseCleanedPages();
                Close();
            }


        }

        /// <summary>
        /// Disposes the current output stream and image source and clears progress and
        /// LastException. The fields keep their references afterwards.
        /// </summary>
        public void Close()
        {
            if (this.fsOut != null) this.fsOut.Dispose();
            if (this.iSource != null) this.iSource.Dispose();
			CurrentProgress = 0;
			LastException = null;
        }

        #endregion

        #region " Codecs "

        /// <summary>
        /// Creates a decoder and an encoder per supported format, then configures the PDF, TIFF,
        /// JPEG and JPEG 2000 encoders from FileBase's compression settings.
        /// </summary>
        private void InitializeCodecs()
        {
            this._decJPEG = new JpegDecoder();

            this._decJPEG2000 = new Jp2Decoder();
            this._decGIF = new GifDecoder();
            this._decPNG = new PngDecoder();
            this._decBMP = new BmpDecoder();
            this._decPCX = new PcxDecoder();
            this._decTGA = new TgaDecoder();
            this._decWMF = new WmfDecoder();
            this._decEMF = new EmfDecoder();
            this._decPSD = new PsdDecoder();
            this._decWBMP = new WbmpDecoder();
            this._decTLA = new TlaDecoder();
            this._decPCD = new PcdDecoder();

            // TIFF and PDF decoders are taken from the process-wide RegisteredDecoders when one is
            // registered. A lookup exception means none is, so a new one is created and added.
            // Either way _decPDF is the registry's instance, which SetPDFResolution then adjusts.
            try { this._decTIFF = (TiffDecoder)RegisteredDecoders.GetDecoderFromType(typeof(TiffDecoder)); }
            catch { this._decTIFF = new TiffDecoder(); RegisteredDecoders.Decoders.Add(this._decTIFF); }

            try { this._decPDF = (PdfDecoder)RegisteredDecoders.GetDecoderFromType(typeof(PdfDecoder)); }
            catch { this._decPDF = new PdfDecoder(); RegisteredDecoders.Decoders.Add(this._decPDF); }

            this._encPDF = new Atalasoft.Imaging.Codec.Pdf.PdfEncoder();
            this._encTIFF = new TiffEncoder();
            this._encJPEG = new JpegEncoder();

            this._encJPEG2000 = new Jpeg2000Encoder();
            this._encGIF = new GifEncoder();
            this._encPNG = new PngEncoder();
            this._encBMP = new BmpEncoder();
            this._encPCX = new PcxEncoder();
            this._encTGA = new TgaEncoder();
            this._encWMF = new WmfEncoder();
            this._encEMF = new EmfEncoder();
            this._encPSD = new PsdEncoder();
            this._encWBMP = new WbmpEncoder();
            this._encTLA = new TlaEncoder();

            // The PDF encoder copies JpegQuality once, here. SetEncoderCompressionTIFF reads
            // JpegQuality live instead.
            _encPDF.JpegQuality = JpegQuality;
            this._encPDF.SetEncoderCompression += SetEncoderCompressionPDF;
            _encPDF.Linearized = true;

            this._encTIFF.SetEncoderCompression += SetEncoderCompressionTIFF;

            _encJPEG.Quality = JpegQuality;

            _encJPEG2000.CompressionMode = Jp2CompressionMode.Lossy;
            // JPEG 2000 reuses the JPEG quality value, cast to uint.
            _encJPEG2000.CompressionQuality = (uint)JpegQuality;
            _encJPEG2000.FileFormat = Jp2FileFormat.Jp2;

            // The JPEG 2000 decoder is added to the global registry, while the other newly created
            // decoders stay private to this instance.
            RegisteredDecoders.Decoders.Add(this._decJPEG2000);
        }

        /// <summary>
        /// Handles the PDF encoder's per-image compression event. The black-and-white branch runs
        /// for true 1-bit content under AutoBinarize with no color conversion, or whenever
        /// conversion to black and white is set.
        /// </summary>
        public void SetEncoderCompressionPDF(object sender, EncoderCompressionEventArgs e)
        {
            try
            {
                // Example: with ColorConvert BlackAndWhite and BWCompression Group4, a bilevel
                // page gets Group4Fax, while a gray page fails IsBilevel and gets AdaptiveFlate.
                if ((AtaFunctions.ActualColorDepth(e.Image) == 1 && this.AutoBinarize && this.ColorConvert == ConvertOption.None) || this.ColorConvert == ConvertOption.BlackAndWhite)
                {
					if (this.BWCompression == CompressionType.Group4 && AtaFunctions.IsBilevel(e.Image))
					{
                        e.Compression = new PdfCodecCompression(PdfCompressionType.Group4Fax);
                    }
                    else if (AtaFunctions.IsBilevel(e.Image))
                    {
						e.Compression = new PdfCodecCompression(PdfCompressionType.FlateEncode);
                    }
					else
					{
						e.Compression = new PdfCodecCompression(PdfCompressionType.AdaptiveFlate);
					}
                }
                else if (this.ColorCompression == CompressionType.None)
                {
                    // Color pages with ColorCompression None still get lossless Flate.
                    e.Compression = new PdfCodecCompression(PdfCompressionType.FlateEncode);
                }
                else if (this.ColorCompression == CompressionType.JPEG && AtaFunctions.IsContinuousTone(e.Image))
                {
                    // JPEG is only used for images AtaFunctions judges continuous-tone; other
                    // images with JPEG selected fall to AdaptiveFlate below.
                    e.Compression = new PdfCodecCompression(PdfCompressionType.BaselineJpeg);
                }
                else if (this.ColorCompression == CompressionType.J2000 && AtaFunctions.IsContinuousTone(e.Image))
                {
                    // JPX reuses the PDF encoder's JpegQuality as its quality value.
                    e.Compression = new PdfCodecCompression(PdfCompressionType.JPX, _encPDF.JpegQuality);
                }
                else
                {
                    // Everything else lands here, such as J2000 selected for a page that is not
                    // continuous-tone.
                    e.Compression = new PdfCodecCompression(PdfCompressionType.AdaptiveFlate);
                }
            }
            catch (Exception ex)
            {
                HandleErr(ex, false, "");
            }
        }

        /// <summary>
        /// Handles the TIFF encoder's compression event by editing the TiffCodecCompression the
        /// event carries rather than replacing it.
        /// </summary>
        public void SetEncoderCompressionTIFF(object sender, EncoderCompressionEventArgs e)
        {
            try
            {
                int colorDepth = e.Image.ColorDepth;
                TiffCodecCompression comp = e.Compression as TiffCodecCompression;

				// Without forced color conversion, or when converting to black and white, the
				// content's real depth replaces the nominal one. A 24-bit scan that holds only
				// black and white can then take the fax codecs below.
				if (this.ColorConvert == ConvertOption.None | this.ColorConvert == ConvertOption.BlackAndWhite)
				{
					colorDepth = AtaFunctions.ActualColorDepth(e.Image, false);
				}
					
				// Only images that are 1-bit by this measure and also bilevel get fax codecs:
				// Group4 when selected, CCITT RLE otherwise.
				if (colorDepth == 1 && AtaFunctions.IsBilevel(e.Image))
                {
                    if (this.BWCompression == CompressionType.Group4)				
                        comp.Compression = TiffCompression.ItuG4Fax;
                    else
                        comp.Compression = TiffCompression.CcittRle;
                }
                else
                {
                    if (this.ColorCompression == CompressionType.LZW)
                    {
                        comp.Compression = TiffCompression.Lzw;
                    }
                    else if ((this.ColorCompression == CompressionType.JPEG || this.ColorCompression == CompressionType.J2000) && AtaFunctions.IsContinuousTone(e.Image))
                    {
                        // JPEG and J2000 both map to TIFF JPEG here, only for continuous-tone
                        // images, using FileBase's JpegQuality.
                        comp.Compression = TiffCompression.Jpeg;
                        comp.JpegQuality = this.JpegQuality;
                    }
                    else if (colorDepth == 1 || this.ColorCompression == CompressionType.JPEG || this.ColorCompression == CompressionType.J2000)
                    {
                        // PackBits takes 1-bit images that failed the bilevel test, and JPEG or
                        // J2000 requests on images that are not continuous-tone. Everything else
                        // is stored uncompressed.
                        comp.Compression = TiffCompression.PackBits;
                    }
                    else
                    {
                        comp.Compression = TiffCompression.NoCompression;
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors only set StatusMessage, and the event keeps whatever compression it holds
                // at that point.
                this.StatusMessage = ex.Message;
            }
        }

		/// <summary>
		/// Besides the base handling, the X resolution is applied to the PDF decoder, which is the
		/// registry's instance when one was found; yres is not passed to it.
		/// </summary>
		public override void SetPDFResolution(int xres, int yres)
		{
			base.SetPDFResolution(xres, yres);
			_decPDF.Resolution = xres;
		}
        #endregion

        #region " OCR By Image "

        /// <summary>
        /// Single-file form of OCRImages with the same output and language handling.
        /// </summary>
        public void OCRImage(string InFile, string OutFile, string Language = "English")
        {
            OCRImages(new string[] { InFile }, OutFile, Language);
        }

        /// <summary>
        /// Produces one OutFile from one or more inputs. Language is a pipe-separated list of names
        /// for SetLanguage. Progress is started and ended here only outside batch mode.
        /// </summary>
        public void OCRImages(string[] FileList, string OutFile, string Language = "English")
        {
            try
            {
                ProcLog.Append(String.Format("OCR Images to {0}", OutFile), "OCR", DiagLevel.Verbose);
                if (!this._batchMode) StartProgress(100);

                // Results go first to a temp file with the target's extension, so OutFile is only
                // replaced once a result with content exists.
                string tempFile = Files.TempFileExt(FileTypes.GetFileExtension(OutFile), "RenraNix");

                //Since InitOCREngine loads an AbbyyEngine (if installed) need to wait a second in case the DLL is locking
                if (this.OCREngine == null) System.Threading.Thread.Sleep(1);
      
				//Always Reset Parameterize OCR Engine if needed
				if (SendOffSubscribed)
				{
					// Handlers left attached by AutoRotateImage are removed so that its
					// ImageTransformation hook, which can swap in a blank page, does not affect
					// OCR runs.
					OCREngine.ImageTransformation -= this.engine_ImageTransformation;
					OCREngine.ImageSendOff -= this.engine_ImageSendOff;
					SendOffSubscribed = false;
				}

				// The using block disposes the source. Assigning it to iSource as well is how
				// OCRToPDF, OCRFineReader and OCRTextFile reach it.
				using (OCRImageSource inImages = this.iSource = new OCRImageSource(FileList, true, null))
				{
					//For Text OCR Modify Settings, checking file type
					if (FileTypes.IsInType(OutFile, new string[] { "pdf" }) && this.ActiveEngine != OCREngines.Tesseract)
					{
						// PDF output from any engine other than Tesseract uses the document
						// profiles, selected by SetOCRMode(false), and goes to OCRToPDF.
						this.SetOCRMode(false);
						this.SetLanguage(Language);
						this.OCRToPDF(tempFile);
					}
					else
					{

						// For other outputs, text-like extensions select the reading profiles.
						// FineReader then writes rich formats itself, and every other case,
						// Tesseract included, uses the plain-text join.
						this.SetOCRMode(FileTypes.IsInType(OutFile, new string[] { "txt,csv,tsv,idx,log,aud,xml,json" }));
						this.SetLanguage(Language);
						if (this.ActiveEngine == OCREngines.FineReader && !FileTypes.IsInType(OutFile, new string[] { "txt,csv,tsv,idx,log,aud,xml,json" }))
						{
							//Not PDF Or Not Tesseract
							this.OCRFineReader(tempFile);
						}
						else
						{
							//Not PDF Or Tesseract
							this.OCRTextFile(tempFile);
						}
					}
				}

                if (!this.CancelCurrentOp && File.Exists(tempFile))
                {
                    // Waits for the temp file to be released before it is measured and moved.
                    Files.WaitForFileInUse(tempFile, Interval: 50);
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(tempFile);

                    // A length of 0 or 1 byte counts as no result. Example: OCRFineReader given an
                    // extension it has no case for leaves a zero-length temp file, so a single
                    // input is passed to Files.Move toward OutFile instead. A missing temp file,
                    // as OCRTextFile leaves for blank pages, skips this whole block and leaves
                    // OutFile untouched.
                    if (fileInfo.Exists && fileInfo.Length > 1)
                    {
                        Files.Move(tempFile, OutFile, true, true);
                    }
                    else
                    {
                        //If the OCR'ed file does not exist or is empty, just copy the original over
                        //if it's a single file.
                        if (FileList.Length == 1)
                        {
                            Files.Move(FileList[0], OutFile, true, false, false);
                        }
                    }
                }
            }
            catch (Exception ex)
			{
				// The exception is kept in LastException before HandleErr runs, so callers can
				// inspect it afterwards.
				this.LastException = ex;
                HandleErr(ex, true, "OCR Image");
            }
            finally
            {
                // Cleaned copies are released on every call, failures included, since the
                // ImageIntroduction hook may have created some during this run.
                ReleaseCleanedPages();
                if (!this._batchMode) EndProgress();
            }
        }

        /// <summary>
        /// Attached to the ABBYY engine's ImageIntroduction. ImageOut is only set when
        /// ForRecognition returns a different object, so an unchanged page reaches the engine as it
        /// came in.
        /// </summary>
        private void CleanDarkBackground(object sender, OcrImagePreprocessingEventArgs e)
        {
            AtalaImage cleaned = ForRecognition(e.ImageIn);
            if (!Object.ReferenceEquals(cleaned, e.ImageIn))
            {
                e.ImageOut = cleaned;
            }
        }

        /// <summary>
        /// Returns the page to recognize: a clone of the cleaned page when DarkBackgroundCleaner
        /// produced one, otherwise the input itself. A null input comes back as null.
        /// </summary>
        private AtalaImage ForRecognition(AtalaImage img)
        {
            if (img == null)
            {
                return img;
            }

            try
            {
                // A new page object drops the previous page's cleaned copies and reruns the
                // assessment. Repeated calls for the same object reuse the cached cleaned page.
                if (!Object.ReferenceEquals(img, this._judgedPage))
                {
                    ReleaseCleanedPages();
                    this._judgedPage = img;

                    DarkBackgroundCleaner.Assessment assessment;
                    this._cleanedPage = DarkBackgroundCleaner.CleanForRecognition(img, out assessment);

                    if (assessment.WasDark)
                    {
                        ProcLog.Append(string.Format("Dark page background ({0}){1}", assessment,
                            this._cleanedPage != null ? " - recognizing a cleaned copy" : ""), procMod, DiagLevel.Verbose);
                    }
                }

                // No cleaned page means the cleaner produced none, so the engine gets the input
                // unchanged.
                if (this._cleanedPage == null)
                {
                    return img;
                }

                // Each call hands out its own clone, tracked in _cleanedHandedOut, so the cached
                // _cleanedPage is never the object the engine holds and all clones can be disposed
                // together later.
                AtalaImage copy = (AtalaImage)this._cleanedPage.Clone();
                this._cleanedHandedOut.Add(copy);
                return copy;
            }
            catch (Exception ex)
            {
                // Any failure in assessment or cloning falls back to the original page rather than
                // stopping recognition.
                ProcLog.Append("Dark background check failed, recognizing the page as it is: " + ex.Message, procMod, DiagLevel.Verbose);
                return img;
            }
        }

        /// <summary>
        /// Disposes every handed-out clone and the cached cleaned page and clears the judged page,
        /// so the next ForRecognition call assesses again even for the same image object.
        /// </summary>
        private void ReleaseCleanedPages()
        {
            // Cleaned copies handed out to the engine are released here,
            // between pages and sources, instead of inside ImageIntroduction.
            foreach (AtalaImage handedOut in this._cleanedHandedOut)
            {
                handedOut.Dispose();
            }
            this._cleanedHandedOut.Clear();

            if (this._cleanedPage != null)
            {
                this._cleanedPage.Dispose();
            }
            this._cleanedPage = null;
            this._judgedPage = null;
        }

        /// <summary>
        /// Recognizes each page of iSource, whole or by zones, collects the strings in order, and
        /// writes them joined by page breaks to SaveFile.
        /// </summary>
        private void OCRTextFile(string SaveFile)
        {
            int Page = 1;
            List<string> ocrResults = new List<string>();

            while (this.iSource.HasMoreImages())
            {
                AtalaImage workingImage = this.iSource.AcquireNext();
                OcrPage thisPage = null;

                // Zone recognition needs both ZoneMode and at least one zone; otherwise the whole
                // page is recognized.
                if (this.ZoneMode && this.Zones.Count > 0)
                {
                    this.OCRTextZones(ocrResults, workingImage);
                }
                else
                {
                    this.OCRTextPage(ocrResults, workingImage, thisPage);
                }
                
                // Each acquired image is released back to the source before the next one is
                // acquired.
                this.iSource.Release(workingImage);
                Page++;
            }

            // With more than one result, each entry is followed by a PageBreak line; a single
            // result is written without one. Example: "abc" and a blank page's "\n" give abc, a
            // form feed, an empty line and a form feed, each on its own line. In zone mode each
            // zone value is its own entry, so breaks separate zone values.
            StringBuilder outText = new StringBuilder();
            foreach (string result in ocrResults)
            {
                if (!String.IsNullOrEmpty(result))
                {
                    outText.AppendLine(result);
                    if (ocrResults.Count != 1) outText.AppendLine(this.PageBreak);
                }
                else
                {
                    if (ocrResults.Count != 1) outText.AppendLine(this.PageBreak);
                }
            }

            // The file is only written when something other than page breaks and whitespace
            // remains, so an all-blank run leaves no temp file. Text is written as UTF-16
            // little-endian.
            if (!String.IsNullOrWhiteSpace(outText.ToString().Replace(this._PageBreak, "")))
            {
                File.WriteAllText(SaveFile, outText.ToString(), System.Text.Encoding.Unicode);
            }

        }

        /// <summary>
        /// Recognizes the whole image and appends its text to ocrResults, adding exactly one entry
        /// per call.
        /// </summary>
        private void OCRTextPage(List<string> ocrResults, AtalaImage img, OcrPage page, int field = -1)
        {
            string pageText = String.Empty;
            ProcLog.Append(String.Format("OCR Page Width: {0} Height: {1}", img.Width.ToString(), img.Height.ToString()), "OCR", DiagLevel.Verbose);

            page = this.OCREngine.Recognize(img);
            pageText = page.GetTextString(false);

            //Fallback If no text found retry with XTR
            if (!FastOCR && ActiveEngine == OCREngines.FineReader && String.IsNullOrWhiteSpace(pageText))
            {
                // The retry switches the ABBYY engine to ExtraReading and reinitializes it. The
                // profile stays ExtraReading for later pages and calls until another profile is
                // assigned.
                ProcLog.Append("No text found. Retry with maximum text extraction.", procMod, DiagLevel.Verbose);
                (_abbyy as AbbyyEngine).PredefinedProfile = PredefinedProfile.ExtraReading;

                this.OCREngine.Initialize();

                //Retry OCR
                page = OCREngine.Recognize(img);
                pageText = page.GetTextString(false);
            }
            
            //OCR Words
            if (!String.IsNullOrWhiteSpace(pageText))
            {
                ocrResults.Add(pageText);
            }
            else
            {
                // A blank page still adds one entry, a newline, so results stay one per page and
                // OCRTextFile places a page break for it.
                ocrResults.Add("\n");
            }
        }

        /// <summary>
        /// Recognizes the zones of one page in up to two ABBYY passes under the FormRecognitionArea
        /// profile: numeric zones with the Digits language, then the rest with the saved language.
        /// Values are appended in zone order, autocorrected where the zone asks for it.
        /// </summary>
        private void OCRTextZones(List<string> ocrResults, AtalaImage img)
        {
            //Lists of Zones Grouped By Zone Type
            Dictionary<int, AbbyyIcrTextRegion> ocrRegions = new Dictionary<int, AbbyyIcrTextRegion>();
			Dictionary<int, AbbyyIcrTextRegion> otherRegions = new Dictionary<int, AbbyyIcrTextRegion>();

            int i = 0;
            //Get Regions List Sorted by ConfigFlag ICR or ORC
            foreach (Zone zone in this.Zones)
            {
                // Numeric data types go to the Digits pass whatever their FieldType. Other zones
                // are only recognized when FieldType is above 0, so a non-numeric zone with
                // FieldType 0 or below yields no entry.
                if (zone.DataType == OCRDataTypes.Integer || zone.DataType == OCRDataTypes.Decimal || zone.DataType == OCRDataTypes.DateNumbers)
                {
					ocrRegions.Add(i, (AbbyyIcrTextRegion)GetAbbyyRegion(img, zone));
                }
				else if (zone.FieldType > 0)
                {
					otherRegions.Add(i, (AbbyyIcrTextRegion)GetAbbyyRegion(img, zone));
				}
				// The counter advances for every zone, skipped ones included, so each key is the
				// zone's index in Zones.
				i++;
            }

            //Build Sorted List of OCR strings And Perform OCR
            SortedDictionary<int, string> ocrResultsBoth = new SortedDictionary<int, string>();
            ((AbbyyEngine)this.OCREngine).PredefinedProfile = PredefinedProfile.FormRecognitionArea;
            // SetLanguage overwrites _LanguageString, so the current language is saved before the
            // Digits pass replaces it.
            string non_numericDataTypeLanguage = _LanguageString;

            //OCR always uses ICR under the hood even if the user has selected OCR
            //However if the user selects Numeric then make sure to use Digits language for better quality
            if (ocrRegions.Count > 0)
            {
                SetLanguage("Digits");
                OCRZoneType(ocrResultsBoth, img, ocrRegions);
            }

            if (otherRegions.Count > 0)
            {
                SetLanguage(non_numericDataTypeLanguage);
                OCRZoneType(ocrResultsBoth, img, otherRegions);
            }

            // SortedDictionary yields results in zone-index order, whichever pass produced them.
            // Each zone sits in only one dictionary, so the two passes never add the same key.
            foreach (KeyValuePair<int, string> pair in ocrResultsBoth)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Field {0} Value {1}", pair.Key, pair.Value));
                // Autocorrection is looked up on the zone at the result's key and done by that
                // zone's own AutocorrectField.
                if (this.Zones[pair.Key].Autocorrect)
                {
                    ocrResults.Add(Zones[pair.Key].AutocorrectField(pair.Value));                    
                    
                }      
                else
                {
                    ocrResults.Add(pair.Value);
                }
            }
        }

        /// <summary>
        /// Recognizes all regions of one dictionary in a single ABBYY call, splits the page text on
        /// Environment.NewLine, and treats line j as the text of region j.
        /// </summary>
        private OcrPage OCRZoneType(SortedDictionary<int, string> ocrResults, AtalaImage img, Dictionary<int, AbbyyIcrTextRegion> regions)
        {
            OcrPage page = null;

            List<AbbyyTextRegion> AbbyyRegions = new List<AbbyyTextRegion>();
            Dictionary<int, int> Rmap = new Dictionary<int, int>();
            int x = 0;

            // Rmap pairs each position in AbbyyRegions with the zone key it came from, in the same
            // enumeration order, so split lines can be filed under the right zone.
            foreach (KeyValuePair<int, AbbyyIcrTextRegion> pair in regions)
            {
                AbbyyRegions.Add(pair.Value);
                Rmap.Add(x, pair.Key);
                x++;
            }

            page = ((AbbyyEngine)this.OCREngine).Recognize(img, AbbyyRegions);
            string pageText = page.GetTextString(false);
            ProcLog.Append(string.Format("Result: {0}", pageText), "", DiagLevel.Verbose);
            string[] List = pageText.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
            
            // Every split piece is taken, the last one included. Position j
            // is mapped back through Rmap to the zone's index in Zones. For example, regions for
            // zones 0 and 3 give Rmap {0 -> 0, 1 -> 3}.
            for (int j = 0; j < List.Length; j++)
            {
                // Lines beyond the region count are dropped. If fewer lines come back, the later
                // zones get no entry.
                if (j < Rmap.Count)
                {
                    ocrResults.Add(Rmap[j], List[j]);
                }
            }
            
            //OCR Words
            return page;
        }
		#endregion
		
        #region "OCR Output To PDF"

        /// <summary>
        /// Writes iSource as a PDF with recognized text to SaveFile, either through an added
        /// PdfTranslator or through the engine's own PDF output.
        /// </summary>
        private void OCRToPDF(string SaveFile)
        {
            // The stream is also stored in fsOut so Close can dispose it; on this path the finally
            // block disposes it.
            FileStream _fsOut = this.fsOut = new FileStream(SaveFile, FileMode.Create, FileAccess.ReadWrite);
            try
            {
                //Use the PdfTranslator when there is no ABBYY engine,
                //for PDF/A output or for a non-English language
                if (this._abbyy == null || this.PDFA || _LanguageString != "English")
                {
                    // A PdfTranslator is built for each such call and added to the engine's
                    // Translators. It takes text output, per-image compression from
                    // SetCompression, and page rotation from the AutoRotate preprocessing setting.
                    PdfTranslator pdfTrans = new PdfTranslator();

                    pdfTrans.OutputType = PdfTranslatorOutputType.OutputText;
                    pdfTrans.GenerateDefaultColorProfile = true;
                    pdfTrans.CompressionSelector = new PdfCompressionSelector(this.SetCompression);
                    pdfTrans.AutoPageRotation = this.AutoRotate;

                    // PDF/A-1b output turns compressed object streams off, while plain PDF turns
                    // them on.
                    if (this.PDFA)
                    {
                        pdfTrans.DocumentType = Atalasoft.PdfDoc.PdfDocumentType.PdfA1b; // PDF/A
                        pdfTrans.UseCompressedObjectStreams = false;
                    }
                    else
                    {
                        pdfTrans.DocumentType = Atalasoft.PdfDoc.PdfDocumentType.Pdf; // PDF
                        pdfTrans.UseCompressedObjectStreams = true;
                    }

                    this.OCREngine.Translators.Add(pdfTrans);

                    //Use better font
                    this.OCREngine.FontMapper = new InternalStaticFontMapper("Fixedsys Regular");
                }

                //Send Out PDF
                OCREngine.Translate(this.iSource, "application/pdf", _fsOut);
            }
            finally
            {
                if (_fsOut != null) _fsOut.Dispose();
            }
            
        }

        /// <summary>
        /// Set Output PDF Compression Settings
        /// </summary>
        /// <param name="pixelformat"></param>
        /// <returns></returns>
        PdfImageCompressionType SetCompression(PixelFormat pixelformat)
        {
            // Bilevel pages get CCITT and 4- or 8-bit indexed pages get Flate. Every other pixel
            // format gets JPEG, or JPEG 2000 when ColorCompression asks for it and PDFA is off.
            // Example: a 24-bit page with J2000 selected gives Jpeg2000 when PDFA is false and
            // Jpeg when it is true.
            switch (pixelformat)
            {
                case PixelFormat.Pixel1bppIndexed:
                    return PdfImageCompressionType.Ccitt346;
                case PixelFormat.Pixel4bppIndexed:
                    return PdfImageCompressionType.Flate;
                case PixelFormat.Pixel8bppIndexed:
                    return PdfImageCompressionType.Flate;
                default:
                    //Use J2000 This will only affect color or grayscale pages. 
                    //Black and White will still be the most compressed
                    if (this.PDFA) return PdfImageCompressionType.Jpeg; //J2000 Not Supported with PDF/A
                    if (this.ColorCompression == CompressionType.J2000) return PdfImageCompressionType.Jpeg2000;
                    return PdfImageCompressionType.Jpeg;
            }
        }

        #endregion

        #region "OCR Output To Word Processing"

        /// <summary>
        /// Writes iSource in the format named by SaveFile's extension by asking the engine to
        /// translate to the matching MIME type, then trims HTML output.
        /// </summary>
        private void OCRFineReader(string SaveFile)
        {
            // The extension is lower-cased, so "DOCX" and "docx" take the same case.
            string fileExt = FileTypes.GetFileExtension(SaveFile).ToLower();
            FileStream _fsOut = this.fsOut = new FileStream(SaveFile, FileMode.Create, FileAccess.ReadWrite);
            try
            {
                // Extensions without a case write nothing, leaving a zero-length file that
                // OCRImages treats as no result.
                switch (fileExt)
                {
                    case "html":
                    case "htm":
                        this.OCREngine.Translate(iSource, "text/html", _fsOut);
                        break;
                    // doc, xls and ppt requests are written in the Office Open XML formats used
                    // for docx, xlsx and pptx.
                    case "doc":
                    case "docx":
                        this.OCREngine.Translate(iSource, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", _fsOut);
                        break;
                    case "rtf":
                        this.OCREngine.Translate(iSource, "text/richtext", _fsOut);
                        break;
                    case "xls":
                    case "xlsx":
                        this.OCREngine.Translate(iSource, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", _fsOut);
                        break;
                    case "ppt":
                    case "pptx":
                        this.OCREngine.Translate(iSource, "application/vnd.openxmlformats-officedocument.presentationml.presentation", _fsOut);
                        break;
                    case "epub":
                        this.OCREngine.Translate(iSource, "application/epub+zip", _fsOut);
                        break;
                    case "odt":
                        this.OCREngine.Translate(iSource, "application/vnd.oasis.opendocument.text", _fsOut);
                        break;
                    case "xps":
                        this.OCREngine.Translate(iSource, "application/vnd.ms-xpsdocument", _fsOut);
                        break;
                    case "xml":
                        this.OCREngine.Translate(iSource, "text/xml", _fsOut);
                        break;
                    case "fb2":
                        this.OCREngine.Translate(iSource, "application/x-fictionbook+xml", _fsOut);
                        break;
                    case "alto":
                        this.OCREngine.Translate(iSource, "text/xml-alto", _fsOut);
                        break;

                    //PDF
                    case "pdf":
                        this.OCREngine.Translate(iSource, "application/pdf", _fsOut);
                        break;

                }
            }
            finally
            {
                if (_fsOut != null) _fsOut.Dispose();
            }

            //Trim anything after the closing html tag
            if (fileExt.StartsWith("htm"))
            {
                // Read and write errors are swallowed, leaving the file as the engine wrote it.
                try
                {
	                string pText = File.ReadAllText(SaveFile);
	                int htmlEnd = pText.LastIndexOf("</html>");
	                if (htmlEnd >= 0)
	                {
	                    // Keeps everything through the last "</html>" tag; the +7 is that tag's
	                    // length. Example: a tag starting at index 1000 keeps characters 0 to 1006
	                    // and drops the rest.
	                    pText = pText.Substring(0, (htmlEnd + 7)) ;
	                    File.WriteAllText(SaveFile, pText);
	                }
	            } catch 
	            { }
            }
        }
        #endregion

        #region "OCR Batch"

        /// <summary>
        /// Runs OCRImages once per file, each to its own output, under one batch progress range.
        /// Errors raised outside OCRImages go to HandleErr and end the loop.
        /// </summary>
        public void OCRBatch(string[] FileList, string FileType, bool RemoveOriginal)
        {
            try
            {
                ProcLog.Append(String.Format("OCR Batch to {0}", FileType), "OCR", DiagLevel.Verbose);
                this._batchMode = true;
                // Progress is sized by the total page count of all files, and PageCounts receives
                // each file's own count.
                this.StartProgress(GetTotalPageCount(FileList, out PageCounts), FileList);

                for (int i = 0; i < FileList.Length; i++)
                {
                    this.UpdateFileProgress(i);
                    // Each file goes to its own path with FileType's extension, always in English.
                    // Batch mode keeps OCRImages from starting or ending progress itself.
                    this.OCRImages(new string[] { FileList[i] }, FileTypes.SetType(FileList[i], FileType), "English");

                    // The original is deleted only when the run was not cancelled and its
                    // extension does not contain the target type. Example: a.pdf to "pdf" writes
                    // over its own path and is kept, and x.tiff with FileType "tif" contains "tif"
                    // and is kept as well.
                    if (RemoveOriginal && !this.CancelCurrentOp && !FileTypes.GetFileExtension(FileList[i]).ToLower().Contains(FileType.ToLower()))
                    {
                        Files.Delete(FileList[i], true, false, 2000);
                    }

                }
            }
            catch (Exception ex)
            {
                HandleErr(ex, false, "OCR Batch");
            }
            finally
            {
                this.EndProgress();
                this._batchMode = false;
            }
        }

        #endregion

        #region " Events "

        private void DocumentProgress(object sender, OcrDocumentProgressEventArgs e)
        {
            try
            {
                if (!this._batchMode)
                {
                    CurrentProgress = e.Progress;
                    StatusMessage = String.Format("OCR: {0} ({1}% Complete)", Files.GetFileName(this.FileBeingProcessed), (CurrentProgress * 100 / ProgressMax));
                }
                else
                {
                    StatusMessage = String.Format("OCR: {0}  File: {1}%  Batch: {2}/{3}", Files.GetFileName(this.FileBeingProcessed), e.Progress, CurrentProgress, ProgressMax);
                }

                if (this.CancelCurrentOp) e.Cancel = true;
            }
            catch (Exception ex)
            {
                HandleErr(ex, false, "OCR Progress");
            }
        }

        #endregion

        #region "OCR Data"

        /// <summary>
        /// Convert Zones To Regions
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        private List<AbbyyTextRegion> GetAbbyyRegions(AtalaImage img)
        {
            List<AbbyyTextRegion> Regions = new List<AbbyyTextRegion>();

            foreach (Zone zone in this.Zones)
            {
                if (zone.FieldType > 0)
                {
                    Regions.Add(new AbbyyIcrTextRegion(new Rectangle(zone.Region.X, zone.Region.Y, zone.Region.Width, zone.Region.Height))
                    {
						TextBorder = GetAbbyyFieldType(zone.FieldType),
                        CellCount = zone.CharCount,
                        ExpectedSymbolSet = zone.GetValidChars()                        
                    });
                }
                else
                {
                    Regions.Add(new AbbyyOcrTextRegion(new Rectangle(zone.Region.X, zone.Region.Y, zone.Region.Width, zone.Region.Height))
                    {
						ExpectedSymbolSet = zone.GetValidChars()                        
                    });
                }
            }

            return Regions;
        }

        /// <summary>
        /// Return AbbyyRegion from Zone Object
        /// </summary>
        /// <param name="img"></param>
        /// <param name="zone"></param>
        /// <returns></returns>
        private AbbyyTextRegion GetAbbyyRegion(AtalaImage img, Zone zone)
        {
            // Both branches build ICR regions from the zone rectangle and its valid characters.
            // FieldType above 0 adds the border from GetAbbyyFieldType and the zone's CharCount as
            // cell count; otherwise CellCount is 0.
            if (zone.FieldType > 0)
            {
                return new AbbyyIcrTextRegion(new Rectangle(zone.Region.X, zone.Region.Y, zone.Region.Width, zone.Region.Height))
                {
					TextBorder = GetAbbyyFieldType(zone.FieldType),
                    CellCount = zone.CharCount,
                    ExpectedSymbolSet = zone.GetValidChars()                    
                };
            }
            else
            {
                return new AbbyyIcrTextRegion(new Rectangle(zone.Region.X, zone.Region.Y, zone.Region.Width, zone.Region.Height))
                {
					ExpectedSymbolSet = zone.GetValidChars(),
                    CellCount = 0
                };
            }
        }

        private string GetWordAtPoint(int x, int y, OcrPage p = null)
        {
            if (p == null)
            {
                p = this._LastOCRPage;
            }
            else if (p != this._LastOCRPage)
            {
                this._LastOCRPage = p;
            }

            if (p == null) return string.Empty;

            string Result = "";
            //Loop Through Regions in Page
            foreach (OcrTextRegion r in p.Regions)
            {
                foreach (OcrLine l in r.Lines)
                {
                    foreach (OcrWord w in l.Words)
                    {
                        Rectangle box = w.Bounds;
                        if (box.Contains(new Point(x, y)))
                        {
                            Result = w.Text;
                        }
                    }
                }
            }

            return Result.Replace("'", "~~");
        }

        #endregion

        #region "Autorotate"

        /// <summary>
        /// Applies AutoRotateFile in place to each file, with one progress range over the pages of
        /// all files.
        /// </summary>
        public void AutoRotateBatch(string[] FileList)
        {
            try
            {
                ProcLog.Append("AutoRotate Batch", "OCR", DiagLevel.Verbose);
                this._batchMode = true;
                this.StartProgress(this.GetTotalPageCount(FileList, out PageCounts), FileList);

                for (int i = 0; i < FileList.Length; i++)
                {
                    this.UpdateFileProgress(i);
                    this.AutoRotateFile(FileList[i]);
                }
            }
            catch (Exception ex)
            {
                HandleErr(ex, false, "Autorotate Bach");
            }
            finally
            {
                this.EndProgress();
                this._batchMode = false;
            }
        }

        /// <summary>
        /// Turns the pages of FileName upright and writes them to OutFile, or over FileName when
        /// OutFile is empty. The output type follows the save path's extension.
        /// </summary>
        public void AutoRotateFile(string FileName, string OutFile = "")
        {
            try
            {
                ProcLog.Append(String.Format("Autorotate {0}", FileName), "OCR", DiagLevel.Verbose);
                if (!this._batchMode) this.StartProgress(100);
                string saveFile = OutFile;
                
                // Without OutFile the result goes to a temp file, which is then moved over
                // FileName, so the input is replaced in place.
                if (string.IsNullOrWhiteSpace(OutFile))
                {
                    saveFile = Files.TempFileExt(FileName, "RenraNix");
                    OutFile = FileName;
                }

                // Sets the text profiles and initializes the engine before any page passes through
                // AutoRotateImage.
                this.SetOCRMode(true);
                
                //Cannot autorotate images without FineReader engine
                if (this.OCREngine != null && this._abbyy == null) throw new Exception("FineReader Engine is required for AutoRotate function");

                // PDF to PDF first tries changing page rotation values only. If that returns
                // false, it falls through to rendering every page as an image.
                if (FileTypes.IsInType(FileName, "pdf") && FileTypes.IsInType(saveFile, "pdf")
                    && this.TryAutoRotatePdfPages(FileName, saveFile))
                {
                    if (!this.CancelCurrentOp && saveFile != OutFile)
                    {
                        Files.Move(saveFile, OutFile, true, true);
                    }
                    if (!this._batchMode) EndProgress();
                    return;
                }

                // The AutoRotateImageSource is given this editor, and its pages are saved as PDF,
                // TIFF or numbered single files according to the save path; the using block
                // disposes it.
                using (AutoRotateImageSource rotatedSource = this.rSource = new AutoRotateImageSource(new string[] { FileName }, true, null, this))
                {
                    //Saving Methods
                    if (FileTypes.IsInType(saveFile, "pdf"))
                    {
                        this.SaveToPdf(rotatedSource, saveFile);
                    }
                    else if (FileTypes.IsInType(saveFile, "tif"))
                    {
                        this.SaveToTiff(rotatedSource, saveFile);
                    }
                    else
                    {
                        this.SaveToSinglePages(rotatedSource, saveFile, false);
                    }

                }

                if (!this.CancelCurrentOp && saveFile != OutFile)
                {
                    Files.Move(saveFile, OutFile, true, true);
                }

                if (!this._batchMode) EndProgress();
            }
            catch (Exception ex)
            {
				this.LastException = ex;
                // On failure, when the input exists but the output does not, the input is passed
                // to Files.Move toward OutFile. When OutFile was empty it equals FileName, which
                // exists, so nothing moves.
                if (File.Exists(FileName) && !File.Exists(OutFile))
                {
                    Files.Move(FileName, OutFile, true, false, true);
                }
            }
        }

        /// <summary>
        /// Detects the orientation of every PDF page and rotates the original
        /// pages in place ("rotate in place" strategy). The original text and
        /// vector content is preserved untouched - only the page rotation flag
        /// is updated. Returns false (nothing modified on disk) when orientation
        /// cannot be determined for a page or the document cannot be processed,
        /// so the caller can fall back to the image-rendering output.
        /// </summary>
        private bool TryAutoRotatePdfPages(string FileName, string OutFile)
        {
            Atalasoft.PdfDoc.PdfDocument doc = null;
            try
            {
                doc = new Atalasoft.PdfDoc.PdfDocument(FileName);

                // detect first - the document is only modified once every page is decided
                int[] deltas = new int[doc.Pages.Count];
                for (int i = 0; i < doc.Pages.Count; i++)
                {
                    if (this.CancelCurrentOp) return false;

                    // Each page is rendered by frame index and disposed once its delta is known,
                    // so one page image is alive at a time.
                    using (AtalaImage original = new AtalaImage(FileName, i, null))
                    {
                        AtalaImage rotated = this.AutoRotateImage(original);
                        try
                        {
                            int delta = this.DetectRotation(original, rotated);
                            if (delta < 0)
                            {
                                ProcLog.Append(string.Format("Autorotate could not determine the rotation of page {0} of {1} - falling back to image output",
                                    i + 1, FileName), procMod, DiagLevel.Verbose);
                                return false;
                            }
                            deltas[i] = delta;
                        }
                        finally
                        {
                            // Only a distinct clone from AutoRotateImage is disposed here; when
                            // AutoRotateImage returned the original, the using block owns it.
                            if (rotated != null && !Object.ReferenceEquals(rotated, original))
                            {
                                rotated.Dispose();
                            }

                            // never keep a live reference to a disposed clone
                            this.RotatedPage = null;
                        }
                    }
                }

                // rotate the original pages in place - content untouched, just the
                // rotation flag is updated
                for (int i = 0; i < doc.Pages.Count; i++)
                {
                    if (deltas[i] == 0) continue;

                    // The delta is added to the page's current rotation value and wrapped.
                    // Example: a page at 90 with delta 270 gives 360 % 360 = 0.
                    int rotation = ((int)doc.Pages[i].Rotation + deltas[i]) % 360;
                    doc.Pages[i].Rotation = (Atalasoft.PdfDoc.PdfPageRotation)rotation;
                }

                // With the usual temp path, this leaves FileName untouched until AutoRotateFile
                // moves the result over it.
                doc.Save(OutFile);
                ProcLog.Append(string.Format("Autorotate rotated {0} PDF page(s) in place", CountRotated(deltas)), procMod, DiagLevel.Verbose);
                return true;
            }
            catch (Exception ex)
            {
                // nothing has been written out yet - signal the caller to fall back cleanly
                ProcLog.Append("Autorotate could not rotate the PDF pages in place: " + ex.Message, procMod, DiagLevel.Verbose);
                return false;
            }
            finally
            {
                if (doc != null)
                {
                    try { doc.Close(); } catch { }
                }
            }
        }

        /// <summary>
        /// Counts pages with a nonzero delta for the log line. Example: {0, 90, 0, 180} gives 2.
        /// </summary>
        private static int CountRotated(int[] deltas)
        {
            int count = 0;
            for (int i = 0; i < deltas.Length; i++)
            {
                if (deltas[i] != 0) count++;
            }
            return count;
        }

        /// <summary>
        /// Determines how much further the engine's corrected image is rotated
        /// relative to the input image, by comparing pixel content. Returns a
        /// clockwise rotation in degrees (0/90/180/270), or -1 when it cannot
        /// be determined.
        /// </summary>
        private int DetectRotation(AtalaImage original, AtalaImage rotated)
        {
            // No captured image, or the original itself, means the engine did not turn the page.
            if (rotated == null || Object.ReferenceEquals(rotated, original))
            {
                return 0;
            }

            int[] candidates;
            // Equal sizes allow 0 or 180 degrees, and swapped sizes allow 90 or 270. A square page
            // matches the first test, so only 0 and 180 are scored for it. Any other size change
            // gives -1.
            if (rotated.Width == original.Width && rotated.Height == original.Height)
            {
                candidates = new int[] { 0, 180 };
            }
            else if (rotated.Width == original.Height && rotated.Height == original.Width)
            {
                candidates = new int[] { 90, 270 };
            }
            else
            {
                return -1;
            }

            int bestAngle = -1;
            double bestScore = 0;
            // Only a strictly higher score replaces the current best, so a tie keeps the earlier
            // candidate and all-zero scores leave -1.
            foreach (int angle in candidates)
            {
                double score = RotationScore(original, rotated, angle);
                if (score > bestScore)
                {
                    bestScore = score;
                    bestAngle = angle;
                }
            }

            // At least 90% of the sampled points must agree. Example: with all 256 samples in
            // range, 231 matches (0.902) pass and 230 (0.898) fail.
            return bestScore >= 0.9 ? bestAngle : -1;
        }

        /// <summary>
        /// Grid size per axis, giving 16 × 16 = 256 sample points for each candidate angle.
        /// </summary>
        private const int _rotationSamples = 16;

        /// <summary>
        /// Fraction of grid samples where the rotated image equals the original
        /// once mapped back by "angle" (clockwise degrees the content was rotated).
        /// </summary>
        private double RotationScore(AtalaImage original, AtalaImage rotated, int angle)
        {
            int rw = rotated.Width, rh = rotated.Height;
            int ow = original.Width, oh = original.Height;

            int matches = 0;
            int samples = 0;

            // Samples sit at i/17 of the width and height for i from 1 to 16, staying off the
            // edges. The long cast keeps rw * i from overflowing. Example: rw 1700 gives x = 100,
            // 200, up to 1600.
            for (int i = 1; i <= _rotationSamples; i++)
            {
                for (int j = 1; j <= _rotationSamples; j++)
                {
                    int x = (int)((long)rw * i / (_rotationSamples + 1));
                    int y = (int)((long)rh * j / (_rotationSamples + 1));

                    int ox, oy;
                    switch (angle)
                    {
                        // Maps a rotated-image point back to the original for a clockwise turn.
                        // Example for 90: with an original 1000 wide and 2000 high, rotated point
                        // (100, 58) maps to ox 58 and oy 2000 - 1 - 100 = 1899.
                        case 90:
                            ox = y;
                            oy = oh - 1 - x;
                            break;
                        case 180:
                            ox = ow - 1 - x;
                            oy = oh - 1 - y;
                            break;
                        case 270:
                            ox = ow - 1 - y;
                            oy = x;
                            break;
                        default:
                            ox = x;
                            oy = y;
                            break;
                    }

                    // Points that map outside the original are skipped and are not counted as
                    // samples.
                    if (ox < 0 || oy < 0 || ox >= ow || oy >= oh) continue;
                    samples++;

                    Color a = original.GetPixelColor(ox, oy);
                    Color b = rotated.GetPixelColor(x, y);

                    // Colors are compared as luma with the 0.299/0.587/0.114 weights, and a
                    // difference of up to 32 on the 0 to 255 scale counts as a match.
                    double la = 0.299 * a.R + 0.587 * a.G + 0.114 * a.B;
                    double lb = 0.299 * b.R + 0.587 * b.G + 0.114 * b.B;

                    if (Math.Abs(la - lb) <= 32) matches++;
                }
            }

            // No usable sample gives 0, which DetectRotation treats as undecided.
            return samples == 0 ? 0 : (double)matches / samples;
        }

        /// <summary>
        /// Returns the engine's preprocessed copy of img, captured through the preprocessing events
        /// during a recognition run. Throws when an engine exists that is not the ABBYY one.
        /// </summary>
        public AtalaImage AutoRotateImage(AtalaImage img)
        {
            //Cannot autorotate images without FineReader engine
            if (this.OCREngine != null && this._abbyy == null) throw new Exception("FineReader Engine is required for AutoRotate function");

            this.RotatedPage = null;
            // The two preprocessing handlers are attached once and stay attached until OCRImages
            // removes them.
            if (!this.SendOffSubscribed)
            {
                this.OCREngine.ImageTransformation += this.engine_ImageTransformation;
                this.OCREngine.ImageSendOff += this.engine_ImageSendOff;
                this.SendOffSubscribed = true;
            }

            // Recognition runs only so that the engine raises its preprocessing events; its result
            // and any error are ignored.
            try
            {
                OcrPage p = this.OCREngine.Recognize(img);
            }
            catch
            {
            }

            // Returns the clone captured by engine_ImageTransformation when there is one, which
            // the caller then owns and disposes; otherwise it returns the input itself.
            if (this.RotatedPage != null) return this.RotatedPage;
            return img;
        }

        /// <summary>
        /// Stores a clone of the page as it reaches the transformation stage in RotatedPage. Until
        /// SentOff is set the page passes on unchanged. After that the engine receives a 10 × 10
        /// white 1-bit image in its place, while the captured clone is unaffected.
        /// </summary>
        private void engine_ImageTransformation(object sender, OcrImagePreprocessingEventArgs e)
        {
            RotatedPage = (AtalaImage)e.ImageIn.Clone();
            
            if (!SentOff)
            {
                e.ImageOut = e.ImageIn;
            }
            else
            {
                AtalaImage image = new AtalaImage(10, 10, PixelFormat.Pixel1bppIndexed, Color.White);
                e.ImageOut = image;
            }
        }

        /// <summary>
        /// Passes the image on and sets SentOff, which switches engine_ImageTransformation to the
        /// blank substitute for later pages.
        /// </summary>
        private void engine_ImageSendOff(object sender, OcrImagePreprocessingEventArgs e)
        {
            e.ImageOut = e.ImageIn;
            SentOff = true;
        }

        #endregion

        #region " Built OCR Binary Files "

        /// <summary>
        /// Gets total number of pages for performing progress tracking.
        /// </summary>
        /// <param name="FileNames">String Array of files to analyze.</param>
        /// <returns></returns>
        public int GetTotalPageCount(string[] FileNames, out int[] pageCounts)
        {
            // Example: files with 2, 5 and 1 pages give pageCounts {2, 5, 1} and a total of 8. An
            // empty list gives an empty array and 0.
            int totalPageCount = 0;

            int[] pageCountArray = new int[FileNames.Length];

            for (int i = 0; i < FileNames.Length; i++)
            {
                pageCountArray[i] = this.GetPageCount(FileNames[i]);
                totalPageCount += pageCountArray[i];
            }

            pageCounts = pageCountArray;
            return totalPageCount;
        }

        #region "Save To File Functions"

        public void SaveToPdf(ImageSource pdfpages, string outputFile)
        {
            ProcLog.Append(string.Format("Saving ImageSource to PDF {0}", outputFile), "", DiagLevel.Verbose);
            using (FileStream fs = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    // A fresh PdfEncoder with default settings is used. The only setting taken
                    // from this editor is advanced image compression, which is on when
                    // ColorCompression is J2000.
                    Atalasoft.Imaging.Codec.Pdf.PdfEncoder encoder = new Atalasoft.Imaging.Codec.Pdf.PdfEncoder();

                    if (this.ColorCompression == CompressionType.J2000)
                    {
                        encoder.UseAdvancedImageCompression = true;
                        encoder.Save(fs, pdfpages, null);
                    }
                    else
                    {
                        encoder.UseAdvancedImageCompression = false;
                        encoder.Save(fs, pdfpages, null);
                    }

                }
                catch (Exception ex)
                {
                    ProcLog.Append(string.Format("Error in Save to PDF {0}", ex.Message), "", DiagLevel.Verbose);
                    // Errors are logged and rethrown, and the using block still closes the file
                    // stream.
                    throw ex;
                }
            }
        }

        public void SaveToTiff(ImageSource tiffpages, string outputFile)
        {
            ProcLog.Append(String.Format("Saving ImageSource to TIFF {0}", outputFile), "", DiagLevel.Verbose);
            using (FileStream fs = new FileStream(outputFile, FileMode.Create, FileAccess.Write))
            {
                try
                {
                    // A new TiffEncoder with default settings is used, without the
                    // SetEncoderCompressionTIFF handler attached.
                    Atalasoft.Imaging.Codec.TiffEncoder encoder = new Atalasoft.Imaging.Codec.TiffEncoder();
                    encoder.Save(fs, tiffpages, null);
                }
                catch (Exception ex)
                {
                    ProcLog.Append(String.Format("Error in Save to PDF {0}", ex.Message), "", DiagLevel.Verbose);
                    throw ex;
                }
            }
        }

        #endregion

        #region " Bulk Save To Single Page "

        /// <summary>
        /// Saves each image of source to its own file derived from outputFile and returns the paths
        /// written, in source order.
        /// </summary>
        public string[] SaveToSinglePages(ImageSource source, string outputFile, bool numberFirst = true)
        {
            string[] outFiles = null;

            try
            {
                int i = 0;
                // The result array is sized from TotalImages up front. If an error stops the loop,
                // the remaining entries stay null and the array is still returned.
                outFiles = new string[source.TotalImages];

                while (source.HasMoreImages())
                {
                    AtalaImage ocrImage = source.AcquireNext();
                    // Each page gets a unique name derived from outputFile using FileNumberLength
                    // and FileSeparator, with numberFirst placing the number; AutoRotateFile
                    // passes false.
                    outFiles[i] = Files.UniqueFile(outputFile, this.FileNumberLength, this.FileSeparator, numberFirst);
                    AtaFunctions.SaveEncodable(ocrImage, outFiles[i], this.GetImageEncoder(outputFile));
                    source.Release(ocrImage);
                    i++;
                }
            }
            catch (Exception ex)
            {
                HandleErr(ex, false, "");
            }
            return outFiles;
        }

        /// <summary>
        /// The encoder is chosen from the path's file type. JP2, any type not listed, and any error
        /// give null; errors also set StatusMessage.
        /// </summary>
        public ImageEncoder GetImageEncoder(string FilePath)
        {
            try
            {
                switch (FileTypes.GetFileType(FilePath))
                {
                    case FileTypes.DocFileTypes.JPEG:
                        return new Atalasoft.Imaging.Codec.JpegEncoder();
                    case FileTypes.DocFileTypes.JP2:
                        return null;
                    case FileTypes.DocFileTypes.TIFF:
                        return new Atalasoft.Imaging.Codec.TiffEncoder();
                    case FileTypes.DocFileTypes.PDF:
                    case FileTypes.DocFileTypes.PDFA:
                        return new Atalasoft.Imaging.Codec.Pdf.PdfEncoder();
                    case FileTypes.DocFileTypes.GIF:
                        return new Atalasoft.Imaging.Codec.GifEncoder();
                    case FileTypes.DocFileTypes.PNG:
                        return new Atalasoft.Imaging.Codec.PngEncoder();
                    case FileTypes.DocFileTypes.BMP:
                        return new Atalasoft.Imaging.Codec.BmpEncoder();
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                this.StatusMessage = ex.Message;
            }

            return null;
        }
        #endregion

        #endregion
    }

}
