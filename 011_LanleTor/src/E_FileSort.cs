namespace LanleTor
{
  /// <summary>
  /// Variant of folder files sorting
  /// </summary>
  public enum E_FileSort
  {
    /// <summary>
    /// Not sorted
    /// </summary>
    None,
    /// <summary>
    /// Files sorted by name
    /// </summary>
    Name,
    /// <summary>
    /// Files sorted by their creation date
    /// </summary>
    CreationDate,
    /// <summary>
    /// Files sorted by size
    /// </summary>
    Size
  }

}
