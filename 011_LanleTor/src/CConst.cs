using System;

namespace LanleTor
{
  /// <summary>
  /// Summary description for CConst.
  /// </summary>
  public abstract class CConst
  {
    /// <summary>
    /// Integer variable value used if value has not been yet initialized
    /// </summary>
    public const Int32 INT_UNINITIALIZED = -1;

    /// <summary>
		/// All files file search mask
		/// </summary>
		public const String DEFAULT_FILE_MASK = "*.*";

    /// <summary>
    /// Line break string
    /// </summary>
    public const String LINE_BREAK = "\r\n";

  }
}
