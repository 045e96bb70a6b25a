namespace SimpleCoversheet.Controls
{
    /// <summary>
	/// INameableComponent interface provides a generic way to assign/retrieve the Name of the implementing component.
	/// </summary>
    /// <example>CBindingSource implements this interface.</example>
    public interface INameableComponent
    {
        /// <summary>
        /// Gets the component name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }
    }
}
