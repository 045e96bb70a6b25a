// Namespaces of Atalasoft DotImage that the callers import without using a type of them yet.

namespace Atalasoft.Imaging.Drawing
{
    /// <summary>Marks the namespace (drawing on images); no member is used.</summary>
    internal static class NamespaceDoc { }
}

namespace Atalasoft.Imaging.Ocr
{
    /// <summary>Marks the namespace (OCR on images); no member is used.</summary>
    internal static class NamespaceDoc { }
}
