namespace Simple.Settings.Import
{
    /// <summary>A document type of the back-end.</summary>
    public class DocType
    {
        public string TypeName { get; set; }
        public int TypeNumber { get; set; }
    }
}
