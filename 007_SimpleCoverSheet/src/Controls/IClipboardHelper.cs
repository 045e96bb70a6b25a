namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// IClipboardHelper interface provides information about clipboard operations.
	/// </summary>
	public interface IClipboardHelper
	{
		/// <summary>
		/// Gets whether an existing component is being added.
		/// </summary>
		bool AddingExistingComponent { get; }
	}
}
