using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Simple.FileFunctions;
using Neodynamic.WinControls.BarcodeProfessional;

namespace Simple.FileEditor.Client
{
  // Renders a square QR code image for an imprint token.
  internal static class QrCodeWriter
  {
    private const string LicenseOwnerValue = "YOUR_LICENSE_OWNER";
    private const string LicenseKeyValue = "YOUR_LICENSE_KEY";

    private const float RenderDpi = 96;   // module scale handled below, not via this DPI
    private const int DefaultModuleScale = 4;   // px per QR module
    private const int QuietZoneModules = 4;   // white border of the square code, in modules

    private static bool _licenseApplied;

    // Generates a square QR PNG with a white quiet zone and returns its path, or null on
    // failure. moduleScale is pixels per QR module.
    public static string Write(string data, int moduleScale)
    {
      if (string.IsNullOrEmpty(data))
      {
        return null;
      }
      // Zero or negative scale falls back to 4 px per module.
      if (moduleScale < 1)
      {
        moduleScale = DefaultModuleScale;
      }

      try
      {
        // The license is set once per process, before the first BarcodeProfessional is created.
        if (!_licenseApplied)
        {
          BarcodeProfessional.LicenseOwner = LicenseOwnerValue;
          BarcodeProfessional.LicenseKey = LicenseKeyValue;
          _licenseApplied = true;
        }

        string outputFile = Files.TempFileExt("png", "Contoso Imaging");
        Directory.CreateDirectory(Path.GetDirectoryName(outputFile));

        using (BarcodeProfessional b = new BarcodeProfessional())
        {
          b.Symbology = Symbology.QRCode;
          b.QRCodeEncoding = QRCodeEncoding.AUTO_SELECT;
          b.QRCodeVersion = QRCodeVersion.Auto;              // smallest version that fits
          b.QRCodeErrorCorrectionLevel = QRCodeErrorCorrectionLevel.QR_MAX;

          // Scale 4 gives 4/96 inch per module, which renders as 4 px at 96 DPI.
          b.QRCodeModuleSize = moduleScale / RenderDpi;      // renders at moduleScale px per module (inches per module)
          b.QuietZoneWidth = 0;                              // the quiet zone becomes a solid, empty border below
          b.TopMargin = 0;
          b.BottomMargin = 0;
          b.DisplayCode = false;                             // no text under the code
          b.AntiAlias = false;
          ((System.Windows.Forms.Control)b).BackColor = Color.White;
          b.BarColor = Color.Black;
          b.BorderWidth = 0;
          b.Code = data;

          using (Bitmap rendered = b.GetBarcodeImage(RenderDpi) as Bitmap)
          {
            if (rendered == null)
            {
              return null;
            }
            // The code is read as a width-sided square at the bottom of the image, so an image
            // shorter than wide cannot hold it and yields null.
            if (rendered.Height < rendered.Width)
            {
              return null;
            }

            int module = rendered.Width;                     // side of the square code in pixels
            // With scale 4 the border is 16 px per side, so a 100 px code gives a 132 x 132 PNG.
            int quiet = moduleScale * QuietZoneModules;      // the white border, built here, not by the library
            using (Bitmap flat = new Bitmap(module + (quiet * 2), module + (quiet * 2), PixelFormat.Format24bppRgb))
            {
              using (Graphics g = Graphics.FromImage(flat))
              {
                g.Clear(Color.White);

                g.InterpolationMode = InterpolationMode.NearestNeighbor;   // exact pixel scaling, no blur
                // Half offset keeps the one-to-one copy from shifting by half a pixel.
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.DrawImage(rendered, new Rectangle(quiet, quiet, module, module), new Rectangle(0, rendered.Height - module, module, module), GraphicsUnit.Pixel);
              }

              // The PNG records 96 DPI so the module size in inches is kept.
              flat.SetResolution(RenderDpi, RenderDpi);
              flat.Save(outputFile, ImageFormat.Png);
            }
          }
        }

        // The path is returned only if the file exists; on exceptions the error is logged and null
        // is returned.
        if (File.Exists(outputFile))
        {
          return outputFile;
        }
      }
      catch (Exception ex)
      {
        EventLogWriter.WriteError("Could not generate the imprint QR code.", ex, 5000);
      }

      return null;
    }
  }
}
