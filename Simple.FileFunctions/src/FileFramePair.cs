using System;
using System.IO;

namespace Simple.FileFunctions
{
    /// <summary>
    /// Pairs a source file path with a frame index inside it. The display text is the bare file
    /// name, so two pairs from different folders can show the same text.
    /// </summary>
    [Serializable]
    public struct FileFramePair
    {
        private string _fileName;
        private int _frame;

        /// <summary>
        /// The frame is stored as given. A negative or out-of-range index is not checked here.
        /// </summary>
        public FileFramePair(string fileName, int frame)
        {
            _fileName = fileName;
            _frame = frame;
        }

        public string FileName { get { return _fileName; } set { _fileName = value; } }
        public int Frame { get { return _frame; } set { _frame = value; } }

        public override string ToString()
        {
            return Path.GetFileName(_fileName);
        }
    }
}
