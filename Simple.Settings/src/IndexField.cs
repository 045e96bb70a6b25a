// The index fields of a job (INDEX/FIELD_LIST/FIELD), their types and the dictionary a field may
// match its values against; the kinds of log, upload and database a job names.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Simple.Settings
{
    /// <summary>A field's type is stored as the text of one of these names.</summary>
    public enum FieldType
    {
        /// <summary>
        /// Renaming a member changes the text a field's Type is written as and compared with, so
        /// job files holding the old name would no longer match it.
        /// </summary>
        Text, OCR, Barcode, Autofill, AutoNum, Date, Table, LineItem, ICR, Lookup
    }

    public enum LogType { Batch, Index, Error, Audit }

    public enum UploadMode { None, Ftp, SharePoint, Web, Custom }

    /// <summary>
    /// DATABASE_MODE holds these member names, so renaming one stops job files written with the old
    /// name from loading.
    /// </summary>
    public enum DatabaseMode { None, IndexDatabase, LookupOnly }

    /// <summary>
    /// One FIELD of FIELD_LIST. An element missing from it reads as the default given here, so its
    /// strings are empty rather than null.
    /// </summary>
    public class IndexField
    {
        [XmlElement("NUMBER")] public int Number { get; set; }
        [XmlElement("NAME")] public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Plain text, so a TYPE that names no FieldType member still loads.
        /// </summary>
        [XmlElement("TYPE")] public string Type { get; set; } = FieldType.Text.ToString();
        [XmlElement("TEMPLATE")] public string Template { get; set; } = string.Empty;
        [XmlElement("TEMPLATE_SEPARATOR")] public string TemplateSeparator { get; set; } = "|";
        [XmlElement("FIELD_ENABLED")] public bool FieldEnabled { get; set; } = true;
        [XmlElement("FIELD_HIDDEN")] public bool FieldHidden { get; set; }
        [XmlElement("REDACT_MATCHES")] public bool RedactMatches { get; set; }
        [XmlElement("OCR_PAGENUM")] public int OcrPagenum { get; set; }
        [XmlElement("OCR_USE_FULL_PAGE")] public int OcrUseFullPage { get; set; }
        [XmlElement("ZONE_X")] public int ZoneX { get; set; }
        [XmlElement("ZONE_Y")] public int ZoneY { get; set; }
        [XmlElement("ZONE_W")] public int ZoneW { get; set; }
        [XmlElement("ZONE_H")] public int ZoneH { get; set; }
        [XmlElement("OCR_STRIP")] public string OcrStrip { get; set; } = string.Empty;
        [XmlElement("OCR_REPLACE")] public string OcrReplace { get; set; } = string.Empty;
        [XmlElement("OCR_STRIP_FIXED_FRONT")] public bool OcrStripFixedFront { get; set; }
        [XmlElement("OCR_STRIP_FIXED_END")] public bool OcrStripFixedEnd { get; set; }
        /// <summary>
        /// Nullable, so besides true and false it can read back as null; an absent element leaves
        /// false.
        /// </summary>
        [XmlElement("USE_DICTIONARY")] public bool? UseDictionary { get; set; } = false;
        [XmlElement("DICT_FILE")] public string DictFile { get; set; } = string.Empty;
        [XmlElement("DICT_STORE")] public bool DictStore { get; set; }
        [XmlElement("DICT_ERROR")] public int DictError { get; set; }
        [XmlArray("DICT_VALUES"), XmlArrayItem("VALUE")] public List<string> DictValues { get; set; } = new List<string>();
        [XmlElement("TABLE_NAME")] public string TableName { get; set; } = string.Empty;
        [XmlArray("TABLE_COLUMNS"), XmlArrayItem("COLUMN")] public List<string> TableColumns { get; set; } = new List<string>();
        [XmlElement("TABLE_FOREIGN_KEY")] public string TableForeignKey { get; set; } = string.Empty;
        [XmlElement("TABLE_FOREIGN_KEY_SOURCE")] public string TableForeignKeySource { get; set; } = string.Empty;

        /// <summary>
        /// Never read from or written to the job file; each field has its own matcher.
        /// </summary>
        [XmlIgnore] public DictMatcher DictMatcher { get; } = new DictMatcher();
    }
}
