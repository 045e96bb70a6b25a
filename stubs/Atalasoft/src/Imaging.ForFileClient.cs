// Stands in for the member of Atalasoft DotImage's images that 006's file worker calls to take back a
// picture drawn with System.Drawing (rotated, cropped, imprinted pages).
using System.Drawing;
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Imaging
{
    public partial class AtalaImage
    {
        public static AtalaImage FromBitmap(Bitmap bitmap) { return Gdi.FromBitmap(bitmap); }
    }
}
