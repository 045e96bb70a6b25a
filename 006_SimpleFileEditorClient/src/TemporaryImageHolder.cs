/*
 * Pairs a thumbnail with an image as a read-only unit. Both references are fixed at construction
 * and exposed only through getters, and TemporaryImageCollection uses the pair to decide which
 * image to dispose.
 */
using Atalasoft.Imaging;
using Atalasoft.Imaging.WinControls;

namespace Simple.FileEditor.Client
{
    class TemporaryImageHolder
    {
        Thumbnail _thumnbail;
        AtalaImage _image;

        public TemporaryImageHolder(Thumbnail thumbnail, AtalaImage image)
        {
            _thumnbail = thumbnail;
            _image = image;
        }

        public AtalaImage Image
        {
            get
            {
                return _image;
            }
        }

        public Thumbnail Thumbnail
        {
            get
            {
                return _thumnbail;
            }
        }
    }
}
