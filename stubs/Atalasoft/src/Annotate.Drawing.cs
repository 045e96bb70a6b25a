// Stands in for the drawing of Atalasoft DotAnnotate's annotations: each kind drawn with System.Drawing
// in image pixels, on the viewer (scaled by its zoom) and when annotations are burnt into the image.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Atalasoft.Annotate.Pdf;

namespace Atalasoft.Annotate.UI
{
    internal static class AnnotationPainter
    {
        /// <summary>Draws the annotation; resolution sizes fonts given in points.</summary>
        public static void Draw(Graphics g, AnnotationUI a, double resolution)
        {
            var layer = a as LayerAnnotation;
            if (layer != null)
            {
                foreach (var item in layer.Items) Draw(g, item, resolution);
                return;
            }
            var b = Normal(a.Bounds);
            var markup = a as PdfMarkupAnnotation;
            if (markup != null) { DrawMarkup(g, markup, b); return; }
            var line = a as LineAnnotation;
            if (line != null)
            {
                // Every LineAnnotation kind, freehand and multi-line ones included, is drawn here
                // as one straight line across its bounds, while DotAnnotate draws their points.
                using (var pen = Pen(line.Outline)) if (pen != null) g.DrawLine(pen, a.Bounds.Left, a.Bounds.Top, a.Bounds.Right, a.Bounds.Bottom);
                return;
            }
            var embedded = a as EmbeddedImageAnnotation;
            if (embedded != null) { DrawImage(g, embedded.Image == null ? null : embedded.Image.Bytes(), b); return; }
            var referenced = a as ReferencedImageAnnotation;
            if (referenced != null) { DrawImage(g, File.Exists(referenced.FileName ?? "") ? File.ReadAllBytes(referenced.FileName) : null, b); return; }
            var rect = a as RectangleAnnotation;
            if (rect == null) return;
            if (rect.Fill != null)
            {
                var color = rect.Translucent ? Color.FromArgb(128, rect.Fill.Color) : rect.Fill.Color;
                using (var brush = new SolidBrush(color))
                {
                    if (a is EllipseAnnotation) g.FillEllipse(brush, b); else g.FillRectangle(brush, b);
                }
            }
            using (var pen = Pen(rect.Outline))
            {
                // Polygons come out here as plain rectangles and callouts as plain text boxes,
                // while DotAnnotate draws the polygon's outline and the callout's leader.
                if (pen != null) { if (a is EllipseAnnotation) g.DrawEllipse(pen, b.X, b.Y, b.Width, b.Height); else g.DrawRectangle(pen, b.X, b.Y, b.Width, b.Height); }
            }
            var text = a as TextAnnotation;
            if (text != null && !string.IsNullOrEmpty(text.Text))
            {
                var f = text.Font ?? new AnnotationFont();
                var style = (f.Bold ? FontStyle.Bold : 0) | (f.Italic ? FontStyle.Italic : 0) | (f.Underline ? FontStyle.Underline : 0) | (f.Strikeout ? FontStyle.Strikeout : 0);
                float size = (float)Math.Max(1, f.Size * (resolution > 0 ? resolution : 96) / 72.0);
                if (a is RubberStampAnnotation)
                    using (var probe = new Font(f.Name ?? "Arial", size, FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        // A stamp's text is made smaller until it fits its box.
                        var measured = g.MeasureString(text.Text, probe);
                        size = Math.Max(1, size * Math.Min(1f, Math.Min(b.Width / Math.Max(1, measured.Width), b.Height / Math.Max(1, measured.Height))));
                    }
                using (var font = new Font(f.Name ?? "Arial", size, style, GraphicsUnit.Pixel))
                using (var brush = new SolidBrush(text.FontBrush == null ? Color.Black : text.FontBrush.Color))
                using (var format = new StringFormat())
                {
                    if (a is RubberStampAnnotation) { format.Alignment = StringAlignment.Center; format.LineAlignment = StringAlignment.Center; }
                    g.DrawString(text.Text, font, brush, b, format);
                }
            }
        }

        /// <summary>Small squares at the corners of a selected annotation; the lower right one resizes.</summary>
        public static void DrawSelection(Graphics g, AnnotationUI a, float handle)
        {
            var b = Normal(a.Bounds);
            using (var pen = new Pen(Color.DodgerBlue, handle / 4) { DashStyle = DashStyle.Dash })
                g.DrawRectangle(pen, b.X, b.Y, b.Width, b.Height);
            foreach (var p in new[] { new PointF(b.Left, b.Top), new PointF(b.Right, b.Top), new PointF(b.Left, b.Bottom), new PointF(b.Right, b.Bottom) })
                g.FillRectangle(Brushes.DodgerBlue, p.X - handle / 2, p.Y - handle / 2, handle, handle);
        }

        public static RectangleF Normal(RectangleF r)
        {
            return RectangleF.FromLTRB(Math.Min(r.Left, r.Right), Math.Min(r.Top, r.Bottom), Math.Max(r.Left, r.Right), Math.Max(r.Top, r.Bottom));
        }

        private static Pen Pen(AnnotationPen p)
        {
            return p == null || p.Width <= 0 ? null : new Pen(p.Color, p.Width);
        }

        private static void DrawMarkup(Graphics g, PdfMarkupAnnotation m, RectangleF b)
        {
            if (m.MarkupType == PdfMarkupType.Highlight)
            {
                using (var brush = new SolidBrush(Color.FromArgb(128, m.Fill == null ? Color.Yellow : m.Fill.Color))) g.FillRectangle(brush, b);
                return;
            }
            using (var pen = Pen(m.Outline) ?? new Pen(Color.Blue, 2))
            {
                if (m.MarkupType == PdfMarkupType.Strikeout) { g.DrawLine(pen, b.Left, b.Top + b.Height / 2, b.Right, b.Top + b.Height / 2); return; }
                if (m.MarkupType == PdfMarkupType.Underline) { g.DrawLine(pen, b.Left, b.Bottom, b.Right, b.Bottom); return; }
                float step = Math.Max(3, pen.Width * 2);
                for (float x = b.Left; x < b.Right; x += step)
                    g.DrawLine(pen, x, b.Bottom - ((int)((x - b.Left) / step) % 2 == 0 ? 0 : step), Math.Min(b.Right, x + step), b.Bottom - ((int)((x - b.Left) / step) % 2 == 0 ? step : 0));
            }
        }

        private static void DrawImage(Graphics g, byte[] bytes, RectangleF b)
        {
            if (bytes == null) { g.DrawRectangle(Pens.Gray, b.X, b.Y, b.Width, b.Height); return; }
            using (var ms = new MemoryStream(bytes))
            using (var image = Image.FromStream(ms))
                g.DrawImage(image, b);
        }
    }
}
