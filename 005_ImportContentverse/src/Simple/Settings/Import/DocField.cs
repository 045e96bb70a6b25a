namespace Simple.Settings.Import
{
    /// <summary>A field of the back-end that a column of the imported data can be bound to.</summary>
    public class DocField
    {
        public string FieldName { get; set; }
        public string FieldType { get; set; }
    }
}
