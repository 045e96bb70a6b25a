// Stands in for Atalasoft DotImage's pixel memory access (namespace Atalasoft.Imaging.Memory): scanlines of an AtalaImage.
using System;

namespace Atalasoft.Imaging.Memory
{
    public class PixelMemory
    {
        private readonly AtalaImage _image;

        internal PixelMemory(AtalaImage image) { _image = image; }

        public PixelAccessor AcquirePixelAccessor() { return new PixelAccessor(_image); }
    }

    /// <summary>Reads rows into a buffer, or hands out a row itself for writing until ReleaseScanline.</summary>
    public class PixelAccessor : IDisposable
    {
        private readonly AtalaImage _image;

        internal PixelAccessor(AtalaImage image) { _image = image; }

        public void GetReadOnlyScanline(int y, byte[] buffer)
        {
            byte[] row = _image.Rows[y];
            Buffer.BlockCopy(row, 0, buffer, 0, Math.Min(row.Length, buffer.Length));
        }

        public byte[] AcquireScanline(int y) { return _image.Rows[y]; }

        public void ReleaseScanline() { }

        public void Dispose() { }
    }
}
