// Stands in for the product's carrying of annotations over to OCR output (Simple.ImageEdit.OcrAnnotations),
// not in the repo: whether a TIFF (XMP annotation tags) or PDF (page annotations) holds annotations, and
// the annotations of a TIFF or PDF added to the same pages of a PDF, through the imaging toolkit's
// annotation formats.
using System.IO;
using Atalasoft.Annotate;
using Atalasoft.Annotate.Exporters;
using Atalasoft.Annotate.Formatters;
using Atalasoft.Annotate.Importers;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Simple.FileFunctions;

namespace Simple.ImageEdit
{
    public static class OcrAnnotations
    {
        public static bool HasAnnotations(string fileName)
        {
            int count;
            return Read(fileName, out _, out count) != null && count > 0;
        }

        /// <summary>Adds the annotations of each page of the source to the same page of the PDF destFile.</summary>
        public static void CarryOver(string sourceFile, string destFile)
        {
            Dpi[] resolutions;
            int count;
            var pages = Read(sourceFile, out resolutions, out count);
            if (pages == null || count == 0 || !FileTypes.IsPDF(destFile)) { return; }
            var sizes = new System.Drawing.SizeF[pages.Count];
            using (var fs = new FileStream(destFile, FileMode.Open, FileAccess.ReadWrite))
            {
                var exporter = new PdfAnnotationDataExporter { AlwaysEmbedAnnotationData = true };
                exporter.ExportOver(fs, sizes, AnnotationUnit.Pixel, resolutions, pages);
            }
        }

        /// <summary>The annotations of each page, placed in pixels at the page's resolution, and how many; null for other files.</summary>
        private static AnnotationDataCollection Read(string fileName, out Dpi[] resolutions, out int count)
        {
            resolutions = null;
            count = 0;
            if (!File.Exists(fileName)) { return null; }
            var pages = new AnnotationDataCollection();
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (FileTypes.IsPDF(fileName))
                {
                    int pdfPages = new Atalasoft.Imaging.Codec.Pdf.PdfDecoder().GetImageInfo(fs).FrameCount;
                    resolutions = new Dpi[pdfPages];
                    var importer = new PdfAnnotationDataImporter();
                    for (int i = 0; i < pdfPages; i++)
                    {
                        var layer = new LayerAnnotation();
                        foreach (var a in importer.Import(fs, i, 72)) { layer.Items.Add(a); count++; }
                        pages.Add(layer.Data);
                        resolutions[i] = new Dpi(72, 72, ResolutionUnit.DotsPerInch);
                    }
                    return pages;
                }
                if (!FileTypes.IsInType(fileName, "tif")) { return null; }
                int frames = RegisteredDecoders.GetImageInfo(fs).FrameCount;
                resolutions = new Dpi[frames];
                for (int i = 0; i < frames; i++)
                {
                    fs.Position = 0;
                    resolutions[i] = RegisteredDecoders.GetImageInfo(fs, i).Resolution;
                    var xmp = TiffDecoder.GetTiffTag(700, fs, i);
                    pages.Add(xmp == null ? new AnnotationData() : new XmpFormatter().Deserialize((byte[])xmp.Data));
                    count += pages[i].Items.Count;
                }
            }
            return pages;
        }
    }
}
