using System;
using System.Drawing;
using Atalasoft.Imaging;
using Atalasoft.Imaging.ImageProcessing;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ImageProcessing.Document;
using Atalasoft.PdfDoc;
using Atalasoft.Utils.Geometry;
using Atalasoft.Imaging.Codec.Tiff;
using Atalasoft.Annotate.UI;

namespace Simple.OCR.FineReader
{
    /// <summary>
    /// Summary description for ApplicationInfo.
    /// </summary>
    public static class ApplicationInfo
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        public static Version Version
        {
            get
            {
                return Assembly.GetCallingAssembly().GetName().Version;
            }
        }
        public static string Title
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = Assembly.GetCallingAssembly().
                    GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute =
                        (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title.Length > 0)
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute
                // was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(
                    Assembly.GetExecutingAssembly().CodeBase);
            }
        }
        public static string ProductName
        {
            get
            {
                // Get all Product attributes on this assembly
                object[] attributes = Assembly.GetCallingAssembly().
                    GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // If there is at least one Product attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyProductAttribute titleAttribute =
                        (AssemblyProductAttribute)attributes[0];
                    return titleAttribute.Product;
                }
                // If there was no Product attribute, return an empty string
                return "";
            }
        }
        public static string Description
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = Assembly.GetCallingAssembly().
                    GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // If there is at least one Description attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyDescriptionAttribute titleAttribute =
                        (AssemblyDescriptionAttribute)attributes[0];
                    return titleAttribute.Description;
                }
                // If there was no Description attribute, return an empty string
                return "";
            }
        }
        public static string CopyrightHolder
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = Assembly.GetCallingAssembly().
                    GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // If there is at least one Copyright attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyCopyrightAttribute titleAttribute =
                        (AssemblyCopyrightAttribute)attributes[0];
                    return titleAttribute.Copyright;
                }
                // If there was no Copyright attribute, return an empty string
                return "";
            }
        }
        public static string CompanyName
        {
            get
            {
                // Get all Company attributes on this assembly
                object[] attributes = Assembly.GetCallingAssembly().
                    GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // If there is at least one Company attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyCompanyAttribute titleAttribute =
                        (AssemblyCompanyAttribute)attributes[0];
                    return titleAttribute.Company;
                }
                // If there was no Company attribute, return an empty string
                return "";
            }
        }
        public static string AssemblyName
        {
            get { return Assembly.GetCallingAssembly().ToString(); }
        }
        public static string EXEPath
        {
            get { return Process.GetCurrentProcess().MainModule.FileName; }
        }
        public static string EXEFolder
        {
            get { return Path.GetDirectoryName(ApplicationInfo.EXEPath); }
        }

    }

    /// <summary>
    /// A set of Atalasoft and PDF helper functions useful for scanning and OCR
    /// </summary>
    public static class AtaFunctions
    {
        /// <summary>
        /// Applies a command to an image
        /// </summary>
        /// <param name="command">The command to apply</param>
        /// <param name="image">The image to use</param>
        /// <param name="CheckColor">Perform the color check? False not used internally</param>
        /// <param name="resX">Only used if the command is a re-sample command</param>
        /// <param name="resY">Only used if the command is a re-sample command</param>
        /// <returns></returns>
        public static AtalaImage ApplyCommand(ImageCommand command, AtalaImage image, bool CheckColor = true, int resX = 300, int resY = 300)
        {
            AtalaImage newimage = image;
            if (CheckColor)
            {
                newimage = CheckAndConvertColor(image);
            }

            //Re-Sampe the image. gray to bw on 255 greylevel images does not return proper resolution
            if (command is ResampleCommand)
            {
                try
                {
                    //Get the new size
                    Size newsize = AtaFunctions.GetResampledImageSize(image, resX, resY);
                    //Get the new sampled image
                    if (newsize.Height != image.Height || newsize.Width != image.Width)
                    {
                        // The new resolution is built before the resample so the result carries
                        // the requested dpi with the source's units, since the resampled image
                        // does not report it correctly on its own.
                        Dpi dpi = new Dpi(resX, resY, image.Resolution.Units);
                        // Resampling runs on newimage, which may already be the colour-checked
                        // copy, while the target size was worked out from the original image's
                        // size and resolution.
                        ImageResults results = new ResampleCommand(newsize).Apply(newimage);
                        results.Image.Resolution = dpi;
                        if (newimage != image) newimage.Dispose();
                        newimage = results.Image;
                    }
                }
                catch
                {
                    //Just ignore you probably can't resample this
                }
            }
            else if (command != null)
            {
                //Processing an image but not converting colors. YOU DO NOT WANT TO HAVE NULL command Unless you are processing a color image
                try
                {
                    // From here image and newimage are the same reference, so the dispose at the
                    // end only releases the colour-checked copy when the command actually produced
                    // a new image.
                    image = newimage;
                    // Commands that do not support the pixel format leave the image untouched
                    // rather than throwing.
                    if (command.IsPixelFormatSupported(image.PixelFormat))
                    {
                        newimage = command.Apply(image).Image;
                    }
                }
                catch
                {
                }
            }


            //Dispose the image that we aren't returning
            if (newimage != image)
                image.Dispose();
            return newimage;
        }
        /// <summary>
        /// Returns the size of an image when re-sampled
        /// </summary>
        /// <param name="image">The image to resample</param>
        /// <param name="resX">The width resolution</param>
        /// <param name="resY">The height resolution</param>
        /// <returns>A size for the resampled image or the original size</returns>
        public static Size GetResampledImageSize(AtalaImage image, int resX = 300, int resY = 300)
        {
            try
            {
                // resX is an int and the resolution is a floating value, so the division is not
                // integer division. For example, 300 requested over a 200 dpi source gives a scale
                // of 1.5, so a 1700 by 2200 page becomes 2550 by 3300.
                float scalex = ((float)(resX / image.Resolution.X));
                float scaley = ((float)(resY / image.Resolution.Y));
                // The cast to int truncates, so a fractional pixel count is dropped rather than
                // rounded.
                return new Size((int)(((float)image.Width) * scalex), (int)(((float)image.Height) * scaley));
            }
            catch
            {
                // Any failure in reading the resolution falls back to the current size, which
                // makes ApplyCommand skip the resample.
                return new Size(image.Width, image.Height);
            }
        }
        /// <summary>
        /// Gets the boundind rectangle of an Annotatioin manipulator.
        /// </summary>
        /// <param name="anno">The annotationUI object to get the bounding rectangle of </param>
        /// <returns>A quadrilateral with the four points of the Annotation manipulator</returns>
        public static QuadrilateralF BoundingQuad(AnnotationUI anno)
        {
            // The other corners are offset by subtracting the height from Y, so the quadrilateral
            // extends upward from the Bounds origin.
            PointF p1 = new PointF(anno.Bounds.X, anno.Bounds.Y);
            PointF p2 = new PointF(anno.Bounds.X + anno.Bounds.Width, anno.Bounds.Y);
            PointF p3 = new PointF(anno.Bounds.X, anno.Bounds.Y - anno.Bounds.Height);
            PointF p4 = new PointF(anno.Bounds.X + anno.Bounds.Width, anno.Bounds.Y - anno.Bounds.Height);
            // Corners are passed as the two raised points first, then the two at the Bounds
            // origin, which is the order QuadrilateralF receives them in.
            return (new QuadrilateralF(p3, p4, p1, p2));
        }
        /// <summary>
        /// This function only exists because of a failure in atalasoft to return the true color depth of and image. Because
        /// the actual color depth is not returned, we take the pixeltypes and if pixeltype is 32bits we run a color extraction
        /// command to figure out how many bits the document actually needs. Attempting to read the DPI without doing this can
        /// cause problems.
        /// </summary>
        /// <param name="img"></param>
        /// <param name="NativePDFPage"></param>
        /// <returns></returns>
        public static int ActualColorDepth(AtalaImage img, bool NativePDFPage = false)
        {
            try
            {
                switch (img.PixelFormat)
                {
                    case PixelFormat.Pixel8bppGrayscale:
                    case PixelFormat.Pixel8bppIndexed:
                        {
                            // A page rendered from a PDF in an 8 bit format is reported as 1 bit
                            // without running colour detection.
                            if (NativePDFPage)
                                return 1;
                            return 8;
                        }
                    case PixelFormat.Pixel16bppGrayscaleAlpha:
                    case PixelFormat.Pixel16bppGrayscale:
                        {
                            return 16;
                        }
                    case PixelFormat.Pixel1bppIndexed:
                        {
                            return 1;
                        }
                    default:
                        {
                            // For PDF pages the reported depth is trusted as is and colour
                            // extraction is skipped.
                            if (NativePDFPage) return img.ColorDepth;
                            // ApplyToAnyPixelFormat is false here, so formats the command does not
                            // accept throw and fall through to returning the reported depth below.
                            if (((ColorExtractionResults)(new ColorExtractionCommand()
                            {
                                ApplyToAnyPixelFormat = false,
                                DetectPhotos = true,
                                DetectColorMarkings = true,
                                SpeedFactor = RunSpeed.Medium
                            }.Apply(img))).HasColor) return img.ColorDepth; else return 1;
                        }
                }
            }
            catch
            {
            }
            // Reached only after an exception in the switch; every branch above returns.
            return img.ColorDepth;
        }
        /// <summary>
        /// This function checks a source image and converts it to a proper pixel format.
        /// Documents that should be bitonal but contain noise from a scan are converted
        /// to grayscale and than back to PixelFormat.Pixel1bppIndexed. Documents that should contain
        /// color but do not (an entire stack of one type is converted) are backed to
        /// an 8 bit indexed color deep representation. If the document should be color it is
        /// backed to pixelformat 24RGB
        /// </summary>
        /// <param name="img">The image to test</param>
        /// <returns></returns>
        public static AtalaImage CheckAndConvertColor(AtalaImage img)
        {
            //This prevents us from telling between a bi-tonal image at the pure bitonal black and white format
            //versus what we get when we return something that is 256 grey levels. We need to know that someone
            //ask us for a bitonal image that has areas of black and white not just a single grey level.
            if (img.PixelFormat == PixelFormat.Pixel1bppIndexed)
            {
                return img;
            }
            ColorExtractionCommand colorCommand = new ColorExtractionCommand();
            colorCommand.ApplyToAnyPixelFormat = true;
            if (((ColorExtractionResults)colorCommand.Apply(img)).HasColor)
            {
                // Colour images keep their format unless they are 32 bit, which drops the extra
                // channel to 24 bit; the 32 bit source is not disposed here.
                if (img.ColorDepth == 32)
                    return img.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr);
                else
                    return img;
            }
            //Check black-ness of image
            if (img.PixelFormat != PixelFormat.Pixel1bppIndexed)
            {
                //Binarize it to the what it is supposed to look like
                BinarizeCommand bicommand = new BinarizeCommand(BinarizeMethod.BradleyLocalThreshold);
                bicommand.ApplyToAnyPixelFormat = true;
                return bicommand.Apply(img).Image;
            }
            return img;
        }
        public static PixelFormat GetEncodablePixelFormat(AtalaImage image, ImageEncoder encoder)
        {
            if (image == null) return PixelFormat.Pixel24bppBgr;

            PixelFormat format = image.PixelFormat;
            // JPEG encoders accept only 8 bit grayscale or 24 bit colour here, whatever
            // IsPixelFormatSupported would say.
            if (encoder is JpegEncoder || encoder is Atalasoft.Imaging.Codec.Jpeg2000.Jpeg2000Encoder)
            {
                if (format == PixelFormat.Pixel8bppGrayscale || format == PixelFormat.Pixel24bppBgr)
                    return format;
            }
            else if (encoder == null || encoder.IsPixelFormatSupported(format))
                return format;

            // Unsupported formats fall back to 8 bit gray for gray or gray palette images and to
            // 24 bit colour otherwise.
            if (!IsGrayscale(image))
                return PixelFormat.Pixel24bppBgr;

            return PixelFormat.Pixel8bppGrayscale;
        }

        public static bool IsGrayscale(AtalaImage image)
        {
            if (image == null)
                return false;

            if (PixelFormatUtilities.IsGray(image.PixelFormat))
                return true;

            try
            {
                // A palette counts as gray only when every entry has equal red, green and blue; an
                // empty palette therefore counts as gray.
                if (!PixelFormatUtilities.IsColorMapped(image.PixelFormat) || image.Palette == null)
                    return false;

                Color[] colors = image.Palette.ToArray();
                foreach (Color c in colors)
                {
                    if (c.R != c.G || c.G != c.B)
                        return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static AtalaImage MakeEncodable(AtalaImage image, ImageEncoder encoder)
        {
            if (image == null)
                return null;

            PixelFormat format = GetEncodablePixelFormat(image, encoder);
            // When no change is needed the same instance is returned, and the save helpers rely on
            // that reference check to decide what to dispose.
            if (format == image.PixelFormat)
                return image;

            return image.GetChangedPixelFormat(format);
        }

        public static void SaveEncodable(AtalaImage image, string path, ImageEncoder encoder)
        {
            AtalaImage i = MakeEncodable(image, encoder);
            try
            {
                i.Save(path, encoder, null);
            }

            finally
            {
                // Only the converted copy made for encoding is disposed; the caller's image is
                // left alive.
                if (i != image)
                    i.Dispose();
            }
        }

        public static void SaveEncodable(AtalaImage image, Stream stream, ImageEncoder encoder)
        {
            AtalaImage i = MakeEncodable(image, encoder);
            try
            {
                encoder.Save(stream, i, null);
            }

            finally
            {
                if (i != image)
                    i.Dispose();
            }
        }

        public static bool IsBilevel(AtalaImage image)
        {
            return image != null && image.PixelFormat == PixelFormat.Pixel1bppIndexed;
        }

        public static bool IsContinuousTone(AtalaImage image)
        {
            return image != null &&
                (image.PixelFormat == PixelFormat.Pixel8bppGrayscale ||
                 image.PixelFormat == PixelFormat.Pixel24bppBgr);
        }

        public static int GetAdjustedScrollPos(double clientScrollPos, double min, double max, double clientSize, double zoomLevel)
        {
            // Both range ends are scaled by the zoom before comparing with the negative scroll
            // position.
            int minAdjusted = (int)(min * zoomLevel); // subtract from scroll pos
            int maxAdjusted = (int)(max * zoomLevel); // subtract from scroll pos
            if (minAdjusted < -clientScrollPos)
            {
                //get outside minimum range - compare  scrollMin >!< scrollMax
                clientScrollPos = -minAdjusted;             // change clientScroll to AnnotationX
            }
            else if (maxAdjusted > -clientScrollPos + clientSize * zoomLevel)   // greater than current window
            {
                //get outside maximum range - compare scrollMax >!< scrollMin + clienSize
                clientScrollPos = -minAdjusted;             // change clientScroll to AnnotationX
            }
            return (int)clientScrollPos;
        }
    }
    public class RangedFileSystemImageSource : Atalasoft.Imaging.FileSystemImageSource
    {
        private int start;
        public int Start
        {
            get { return start; }
            // Changing the range resets the source, so the next acquire starts again at the new
            // Start.
            set { start = value; Reset(); }
        }

        private int finish;
        public int Finish
        {
            get { return finish; }
            set { finish = value; Reset(); }
        }

        private int count;

        public RangedFileSystemImageSource(string[] FileNames, bool doAllFrames, int Start, int Finish)
            : base(FileNames, doAllFrames)

        { count = 0; start = Start; finish = Finish; ImmediateUnload = true; }

        protected override void LowLevelReset()
        {
            count = 0;
            Flush();
            base.LowLevelReset();
        }

        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            count++;
            // Indexes are shifted by start, so index 0 reads file frame Start.
            return (base.LowLevelAcquire(index + start));
        }

        protected override bool LowLevelHasMoreImages()
        {
            // count is incremented on each acquire, so with Start 2 and Finish 4 three frames are
            // served: 2, 3 and 4. Finish is inclusive.
            if (count > (finish - start))
                return false;
            return base.LowLevelHasMoreImages();
        }
    }

    /// <summary>
    /// An atalasoft image source that reads in atalasoft TiffDocuments
    /// </summary>
    public class TiffDocumentImageSource : ProcessImageSource
    {
        private TiffDocument doc;

        public TiffDocumentImageSource(TiffDocument tiff, ImageCommand cmd = null, int[] SelectedPages = null, int xres = 300, int yres = 300, ProcessImageSourceBase.ProgressCallback ProgressFunction = null) : base(string.Empty, cmd, SelectedPages, xres, yres, ProgressFunction)
        {
            doc = tiff;
        }

        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            // The base call fires the progress callback, which may set CancelCurrentOp, so it must
            // come before the cancel check.
            base.LowLevelAcquire(index);
            if (CancelCurrentOp) return null;
            //Process the next frame of the TIFF document at the current index.
            if (index < doc.Pages.Count)
            {
                //Must reset this stream to the beginning otherwise the creation of the image in the TIFF Node will fail.
                doc.Pages[index].Stream.Position = 0;
                //Create a TIFF Node that can be used by Atalasoft to process the image from the stream.
                ImageSourceNode node = new ImageSourceNode(new AtalaImage(doc.Pages[index].Stream, index, null),
                                                   null);
                if (PagesToProcess == null)
                {
                    node.Image = AtaFunctions.ApplyCommand(this.command, node.Image, ConvertToBW, _xres, _yres);
                }
                else
                {
                    //Here if we are processing only some pages
                    if (_nextPageToProcess < PagesToProcess.Length)
                    {
                        // Pages are matched in sorted order against _nextPageToProcess; a page not
                        // selected returns null so the caller loop moves on.
                        if (index == PagesToProcess[_nextPageToProcess])
                        {
                            node.Image = AtaFunctions.ApplyCommand(this.command, node.Image, ConvertToBW, _xres, _yres);
                            _nextPageToProcess++;
                        }
                        else //We are NOT to process this page, get out.
                        {
                            node.Image.Dispose();
                            return null;
                        }
                    }
                    else
                    {
                        node.Image.Dispose();
                        return null;
                    }
                }

                return node;
            }
            return null;
        }

        protected override ImageSourceNode LowLevelAcquireNextImage()
        {
            if (PagesToProcess == null)
            {
                //Here if we are processing ALL pages in the image
                return LowLevelAcquire(currentindex++);
            }
            else
            {
                //Here if we only have to process some pages from the SelectedPages array
                ImageSourceNode node = null;
                // Skips unselected pages until one yields a node or the document ends; a cancel
                // also returns null and keeps this loop advancing through the remaining pages.
                while ((node == null) && (currentindex < doc.Pages.Count))
                {
                    node = LowLevelAcquire(currentindex++);
                }
                return node;
            }
        }

        protected override void LowLevelDispose()
        {
            // Only the first page's stream is closed, which assumes pages share one stream.
            doc.Pages[0].Stream.Close();
        }

        protected override bool LowLevelFlushOnReset()
        {
            return true;
        }

        protected override bool LowLevelHasMoreImages()
        {
            if (PagesToProcess == null)
            {
                return currentindex < LowLevelTotalImages();
            }
            else
            {
                // Selected pages are sorted at construction, so the last element is the highest
                // page and iteration stops after it. An empty selection array throws here.
                return currentindex <= PagesToProcess[PagesToProcess.GetUpperBound(0)];
            }
        }

        protected override void LowLevelReset()
        {
            currentindex = 0;
        }

        protected override void LowLevelSkipNextImage()
        {
            currentindex++;
        }

        protected override int LowLevelTotalImages()
        {
            return (doc.Pages.Count);
        }
    }

    /// <summary>
    /// A crude PDF Document reader. Reads PDF documents as images and applies the image command that is
    /// passed in.
    /// </summary>
    public class PdfDocumentImageSource : ProcessImageSource
    {
        private PdfDocument doc;

        public PdfDocumentImageSource(PdfDocument pdf, ImageCommand cmd = null, int[] SelectedPages = null, int xres = 300, int yres = 300, ProcessImageSourceBase.ProgressCallback ProgressFunction = null)
            : base(string.Empty, cmd, SelectedPages, xres, yres, ProgressFunction)
        {
            doc = pdf;
        }

        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            base.LowLevelAcquire(index);
            if (CancelCurrentOp) return null;
            //Process the next page of the PDF document at the current index.
            if (index < doc.Pages.Count)
            {
                doc.Pages[index].Stream.Position = 0;
                //Create a Node that can be used by Atalasoft to process the image from the stream.
                ImageSourceNode node = new ImageSourceNode(new AtalaImage(doc.Pages[index].Stream, index, null),
                                                   null);
                if (PagesToProcess == null)
                {
                    node.Image = AtaFunctions.ApplyCommand(this.command, node.Image, ConvertToBW, _xres, _yres);
                }
                else
                {
                    //Here if we are processing only some pages
                    if (_nextPageToProcess < PagesToProcess.Length)
                    {
                        if (index == PagesToProcess[_nextPageToProcess])
                        {
                            node.Image = AtaFunctions.ApplyCommand(this.command, node.Image, ConvertToBW, _xres, _yres);
                            _nextPageToProcess++;
                        }
                        else //We are NOT to process this page, get out.
                        {
                            node.Image.Dispose();
                            return null;
                        }
                    }
                    else
                    {
                        node.Image.Dispose();
                        return null;
                    }
                }

                return node;
            }
            return null;
        }

        protected override ImageSourceNode LowLevelAcquireNextImage()
        {
            if (PagesToProcess == null)
            {
                //Here if we are processing ALL pages in the image
                return LowLevelAcquire(currentindex++);
            }
            else
            {
                //Here if we only have to process some pages from the SelectedPages array
                ImageSourceNode node = null;
                while ((node == null) && (currentindex < doc.Pages.Count))
                {
                    node = LowLevelAcquire(currentindex++);
                }
                return node;
            }
        }

        protected override void LowLevelDispose()
        {
            // The shared page stream is disposed before the document is closed.
            doc.Pages[0].Stream.Dispose();
            doc.Close();
        }

        protected override bool LowLevelFlushOnReset()
        {
            return true;
        }

        protected override bool LowLevelHasMoreImages()
        {
            if (PagesToProcess == null)
            {
                return currentindex < LowLevelTotalImages();
            }
            else
            {
                return currentindex <= PagesToProcess[PagesToProcess.GetUpperBound(0)];
            }
        }

        protected override void LowLevelReset()
        {
            currentindex = 0;
        }

        protected override void LowLevelSkipNextImage()
        {
            currentindex++;
        }

        protected override int LowLevelTotalImages()
        {
            return (doc.Pages.Count);
        }
    }

    /// <summary>
    /// Basic Processing Image source
    /// </summary>
    public class ProcessImageSource : ProcessImageSourceBase
    {
        public ProcessImageSource(string SourceFile, ImageCommand cmd = null, int[] SelectedPages = null, int xres = 300, int yres = 300, ProcessImageSourceBase.ProgressCallback ProgressFunction = null)
            : base(SourceFile, cmd, SelectedPages, xres, yres, ProgressFunction)
        {

        }
        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            base.LowLevelAcquire(index);
            if (fs != null && !CancelCurrentOp)
            {
                if (index < LowLevelTotalImages())
                {
                    // The stream is rewound to the start here, and the decoder below is given the
                    // frame index.
                    fs.Seek(0, SeekOrigin.Begin);
                    ImageSourceNode node = new ImageSourceNode(new AtalaImage(fs, index, null), null);
                    if (PagesToProcess == null)
                    {
                        node.Image = AtaFunctions.ApplyCommand(this.command, node.Image, ConvertToBW, _xres, _yres);
                    }
                    else
                    {
                        //Here if we are processing only some pages
                        if ((_nextPageToProcess < PagesToProcess.Length) && (index == PagesToProcess[_nextPageToProcess]))
                        {
                            node.Image = AtaFunctions.ApplyCommand(this.command, node.Image, ConvertToBW, _xres, _yres);
                            _nextPageToProcess++;
                        }
                        else //We are NOT to process this page, get out.
                        {
                            node.Image.Dispose();
                            return null;
                        }
                    }
                    return node;
                }
                return null; //EOF
            }
            return null; //EOF or cancelled
        }
    }

    /// <summary>
    /// Derived from AIS Rather than subclass that Derived from RandomAccessImageSource we create a wrapper.
    /// this class is intended to be used as the parent of other classes that need to process pages in very specific ways
    /// It would fail if some other process has the file open. But (Trust Me) using a fileStream allows be to easily swap between
    /// non file and file based documents. That way we can do a lot less work since Atalasoft offers poor methods for reading PDF and
    /// GDI+ does not offer any good output codecs.
    /// </summary>
    public class ProcessImageSourceBase : RandomAccessImageSource
    {

        public delegate void ProgressCallback(out bool cancel);    //This handles updating the percent across the app
        public ProgressCallback PageEvent;

        public int currentindex;
        public int[] PagesToProcess;
        public bool CancelCurrentOp;
        public string FileToProcess = string.Empty;
        public ImageCommand command;
        public int _nextPageToProcess;
        public bool ConvertToBW;
        public int _xres = 300;
        public int _yres = 300;
        public int SourcePages;
        public FileStream fs;

        public ProcessImageSourceBase(string SourceFile, ImageCommand cmd = null, int[] SelectedPages = null, int xres = 300, int yres = 300, ProgressCallback ProgressFunction = null)
        {
            if (!String.IsNullOrEmpty(SourceFile))
            {
                fs = new FileStream(SourceFile, FileMode.Open, FileAccess.Read);
            }
            FileToProcess = SourceFile;
            InitSource(cmd, SelectedPages, xres, yres, ProgressFunction);
        }

        public ProcessImageSourceBase(FileStream SourceFS, ImageCommand cmd = null, int[] SelectedPages = null, int xres = 300, int yres = 300, ProgressCallback ProgressFunction = null)
        {
            fs = SourceFS;
            InitSource(cmd, SelectedPages, xres, yres, ProgressFunction);
        }


        private void InitSource(ImageCommand cmd = null, int[] SelectedPages = null, int xres = 300, int yres = 300, ProgressCallback ProgressFunction = null)
        {
            PagesToProcess = SelectedPages;
            if (PagesToProcess != null)
            {
                // The caller's array is sorted in place; the page sources require ascending order
                // to match pages one by one.
                Array.Sort(PagesToProcess);
            }
            PageEvent = ProgressFunction;
            currentindex = 0;
            command = cmd;
            _xres = xres;
            _yres = yres;
        }

        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            if (PageEvent != null)
            {
                // The callback reports progress and can cancel by setting the out flag, which the
                // derived acquires check right after this call.
                PageEvent(out CancelCurrentOp);
            }
            return null; //Nothing to process in the parent
        }

        protected override ImageSourceNode LowLevelAcquireNextImage()
        {
            return (LowLevelAcquire(currentindex++));
        }

        protected override void LowLevelDispose()
        {
            command = null;
            if (fs != null) fs.Dispose();
        }

        protected override bool LowLevelFlushOnReset()
        {
            return true;
        }

        protected override bool LowLevelHasMoreImages()
        {
            return currentindex < LowLevelTotalImages();
        }

        protected override void LowLevelReset()
        {
            currentindex = 0;
        }

        protected override void LowLevelSkipNextImage()
        {
            currentindex++;
        }

        protected override int LowLevelTotalImages()
        {
            try
            {
                // The frame count is read once and cached; on failure the file is treated as a
                // single page.
                if (SourcePages > 0) return SourcePages;
                if (fs != null)
                {
                    SourcePages = RegisteredDecoders.GetImageInfo(fs).FrameCount;
                    // Reading the image info moves the stream, so it is rewound for the first
                    // acquire.
                    fs.Seek(0, SeekOrigin.Begin);
                }
                else
                {
                    return (base.TotalImages);
                }
            }
            catch
            {
                SourcePages = 1;
            }
            return SourcePages;
        }
    }
    /// <summary>
    /// This file system image source takes a list of files and an image command that will be used to convert that image to modified
    /// into a new image using that image command.
    /// </summary>
    public class OCRImageSource : Atalasoft.Imaging.FileSystemImageSource
    {
        private bool _CheckColor = true;
        public bool CheckColor
        {
            get { return _CheckColor; }
            set { _CheckColor = value; }
        }

        public ImageCommand command;

        public OCRImageSource(string[] files, bool doAllFrames, ImageCommand cmd)
            : base(files, doAllFrames)
        {
            command = cmd;
        }

        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            ImageSourceNode node;
            node = base.LowLevelAcquire(index);
            if ((node != null) && (node.Image != null))
            {
                AtalaImage processed;
                //Check command and convert if necessary
                if (command != null)
                {
                    //Process the image but we must check for colors. Can check with null command since image is not changed
                    processed = AtaFunctions.ApplyCommand(command, node.Image);
                }
                else
                {
                    //Return the image unchanged. This is the most likely use for an OCR Image Source. Images we want to read as full
                    //images not converted
                    processed = node.Image;
                }

                //Verify node color depth
                if ((processed.ColorDepth > 24) && CheckColor)
                {
                    node.Image = processed.GetChangedPixelFormat(PixelFormat.Pixel24bppBgr);
                    //Get rid of the remaining image if that happens to exist
                    processed.Dispose();
                }
                else
                {
                    //Pass the processed image
                    node.Image = processed;
                }
            }
            //Done!
            return node;
        }
    }

    public class AutoRotateImageSource : Atalasoft.Imaging.FileSystemImageSource
    {
        public ImageCommand command;
        private OCREditor ocr;

        public AutoRotateImageSource(string[] files, bool doAllFrames, ImageCommand cmd, OCREditor ocrEditor)
            : base(files, doAllFrames)
        {
            command = cmd;
            ocr = ocrEditor;
        }

        protected override ImageSourceNode LowLevelAcquire(int index)
        {
            ImageSourceNode node;
            node = base.LowLevelAcquire(index);
            if ((node != null) && (node.Image != null))
            {
                AtalaImage processed;
                //Auto rotate the image
                processed = ocr.AutoRotateImage(node.Image);
                // When auto rotation returns null the node keeps the original image.
                if (processed != null)
                {
                    node.Image = processed;
                }
            }
            //Done!
            return node;
        }
    }
    /// <summary>
    /// Applies an auto rotate command to an image using OCREditor.AutoRotateImage
    /// </summary>
    public class AutoRotateCommand : ImageCommand
    {
        private OCREditor _editor;

        /// <summary>
        /// Pass in the editor
        /// </summary>
        /// <param name="ocrEditor"></param>
        public AutoRotateCommand(OCREditor ocrEditor)
            : base()
        {
            _editor = ocrEditor;
        }

        public AutoRotateCommand(OCREditor ocrEditor, bool Despeckle = false, bool Deskew = false, bool Invert = false, bool Binarize = false, bool Flip = false)
        {
            _editor = ocrEditor;
            // This constructor sets options on the shared editor, so every user of that editor
            // sees them.
            _editor.Deskew = Deskew;
            _editor.Despeckle = Despeckle;
            _editor.Invert = Invert;
            _editor.Binarize = Binarize;
            _editor.Flip = Flip;
        }
        protected override void VerifyProperties(AtalaImage image)
        {

        } //Do nothing very simple command


        private static PixelFormat[] _allFormats = (PixelFormat[])Enum.GetValues(typeof(PixelFormat));
        /// <summary>
        /// Get's the pixel formats that this command supports.
        /// </summary>
        public override PixelFormat[] SupportedPixelFormats
        {
            get
            {
                // _allFormats holds every pixel format.
                return _allFormats;
            }
        }


        /// <summary>
        /// The destination buffer passed in is ignored; the result is whatever AutoRotateImage
        /// returns for the source, so a null from the editor becomes the command's result.
        /// </summary>
        protected override AtalaImage PerformActualCommand(AtalaImage source, AtalaImage dest, Rectangle imageArea, ref ImageResults results)
        {
            dest = _editor.AutoRotateImage(source);
            var prog = this.Progress;
            return dest;
        }
    }
}
