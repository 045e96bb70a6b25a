using System;
using System.Collections.Generic;
using System.Drawing;
using Atalasoft.Annotate;
using Atalasoft.Annotate.UI;

namespace Simple.FileEditor.Client
{
    /// <summary>
    /// The annotation each toolbar button creates, one per AnnotationType, kept with the colours and
    /// fonts the user last gave an annotation of that type.
    /// </summary>
    public class AnnotationDefaults
    {
        private readonly Dictionary<AnnotationType, AnnotationUI> _defaults = new Dictionary<AnnotationType, AnnotationUI>();

        /// <summary>A new annotation of the type, a copy of its stored default.</summary>
        public AnnotationUI GetAnnotation(AnnotationType type)
        {
            AnnotationUI stored;
            if (!_defaults.TryGetValue(type, out stored)) { stored = Create(type); _defaults[type] = stored; }
            var annotation = (AnnotationUI)stored.Clone();
            annotation.Data.Name = type.ToString();
            return annotation;
        }

        /// <summary>Keeps the annotation as the default of its type.</summary>
        public void UpdateAnnotation(AnnotationType type, AnnotationUI annotation)
        {
            _defaults[type] = (AnnotationUI)annotation.Clone();
        }

        private static AnnotationUI Create(AnnotationType type)
        {
            switch (type)
            {
                case AnnotationType.Callout: return new CalloutAnnotation();
                case AnnotationType.Line: return new LineAnnotation();
                case AnnotationType.Lines: return new LinesAnnotation();
                case AnnotationType.Ellipse: return new EllipseAnnotation();
                case AnnotationType.Freehand: return new FreehandAnnotation();
                case AnnotationType.RectangleHighlighter: return new RectangleHighlighterAnnotation();
                case AnnotationType.FreehandHighlighter: return new FreehandHighlighterAnnotation();
                case AnnotationType.EmbeddedImage: return new EmbeddedImageAnnotation();
                case AnnotationType.ReferencedImage: return new ReferencedImageAnnotation();
                case AnnotationType.Polygon: return new PolygonAnnotation();
                case AnnotationType.Text: return new TextAnnotation();
                case AnnotationType.StickyNote: return new NoteAnnotation { Fill = new AnnotationBrush(Color.LightYellow) };
                case AnnotationType.Redaction: return new RedactionAnnotation();
                case AnnotationType.RubberStamp: return new RubberStampAnnotation { FontBrush = new AnnotationBrush(Color.Red) };
                default: return new RectangleAnnotation();
            }
        }
    }

    /// <summary>The annotation templates (stored looks) applied to new PDF markup and line annotations.</summary>
    public class TemplateManager
    {
        /// <summary>No template is stored here: the annotation keeps the look it was created with.</summary>
        public void SetAnnotationDefaults(AnnotationUI annotation)
        {
        }
    }
}
