// Stands in for Atalasoft DotImage's JPEG 2000 codec (namespace Atalasoft.Imaging.Codec.Jpeg2000): only constructed
// and registered; it reads no stream and writes none.
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Imaging.Codec.Jpeg2000
{
    public enum Jp2CompressionMode { Lossless, Lossy }

    public enum Jp2FileFormat { Jp2, J2k }

    public class Jp2Decoder : UnsupportedDecoder { }

    public class Jpeg2000Encoder : UnsupportedEncoder
    {
        public Jp2CompressionMode CompressionMode { get; set; }
        public uint CompressionQuality { get; set; }
        public Jp2FileFormat FileFormat { get; set; }
    }
}
