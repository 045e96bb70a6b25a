// Stands in for Atalasoft's annotation objects (namespace Atalasoft.Annotate.UI).
using System.Drawing;

namespace Atalasoft.Annotate.UI
{
    /// <summary>An annotation on an image, placed by its bounds in image coordinates.</summary>
    public partial class AnnotationUI
    {
        public virtual RectangleF Bounds { get; set; }
    }
}
