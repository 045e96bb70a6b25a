/*
 * Keeps one data source connection as a designer component, with an OdbcConnectionStringBuilder
 * holding every connection key. UserId, Password and DSN read and write single keys of that
 * builder, and the isOleDb flag decides whether ODBC or OLE DB key names are used. Setting
 * ConnectionString adds a trailing semicolon if needed and derives the DSN type from the CNType
 * key. It then asks the user for a missing file DSN or Access database, and for custom connections
 * it tries OLE DB first and falls back to ODBC. TestConnection and GetConnectionTableNames open a
 * short-lived connection of the chosen provider. ReadXml and WriteXml store the name, the database
 * type and one element per key, with password values passed through EncryptionUtility.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Log = SimpleCoverSheetShared.Log.SCSLog;
using SimpleCoversheet.Controls.Localization;
using SimpleCoversheet.Controls.PropertyDescriptors;
using SimpleCoversheet.Controls.Utils;
using SimpleCoverSheet.Designer.Services;
using SimpleCoverSheet.RemoteDataClientProvider;
using SimpleCoverSheetShared;

namespace SimpleCoversheet.Controls
{
    #region Delegates
    /// <summary>
    /// Signatures for connection and data source notifications; no member of this class raises
    /// them.
    /// </summary>
    public delegate void DataConnectionEventHandler(object sender, DesignYourCSDataConnectionEventArgs e);
    public delegate void DataSourceEventHandler(object sender, DesignYourCSDataSourceEventArgs e);
    #endregion Delegates

    /// <summary>
    /// The designer, toolbox bitmap, class name and localized display name are attached through
    /// attributes; CDisplayName gives a resource key, which CDisplayNameAttribute resolves.
    /// </summary>
    [CCustomClassName("ClassName_CDatasourceConnection")]
    [Designer(typeof(ControlsDesigners.CDatasourceConnectionDesigner))]
    [ToolboxBitmap(typeof(CDataSourceConnection), "Resources.data_connection16x16.bmp")]
    [CDisplayName("ToolBox_DisplayNameDataSourceConnection")]
    public class CDataSourceConnection : System.ComponentModel.Component, System.ComponentModel.INotifyPropertyChanged, IXmlSerializable, INameableComponent, ICustomTypeDescriptor
    {
        #region MemberVariables

        private string teststring;

        #region FolderShortForm
        /// <summary>
        /// Public key whose numeric value SetDSNType casts to ESCSDSNType; if it is absent or not a
        /// number, the type is scsCustom.
        /// </summary>
        public const string STR_CNTYPE_KEY = "CNType";
        /// <summary>
        /// ODBC user key, used by UserId when isOleDb is false; the OLE DB form below is used when
        /// it is true.
        /// </summary>
        private const string STR_USERID_KEY = "UID";
        private const string STR_OLEDB_USERID_KEY = "UserID";
        /// <summary>
        /// ODBC password key; ReadXml and WriteXml match it case-insensitively, along with the OLE
        /// DB form, to decrypt or encrypt its value.
        /// </summary>
        private const string STR_PASSWORD_KEY = "PWD";
        private const string STR_OLEDB_PASSWORD_KEY = "Password";
        private const string STR_DSN_KEY = "DSN";
        /// <summary>
        /// The path under this key must exist when the DSN type is scsFileDSN, or the
        /// ConnectionString setter asks for a new file.
        /// </summary>
        private const string STR_FILEDSN_KEY = "FileDSN";
        /// <summary>
        /// The Access database path, checked for existence when the DSN type is scsAccessFileDSN
        /// and returned by DSN in that case.
        /// </summary>
        private const string STR_ACCESSDBQ_KEY = "DBQ";
        private const string STR_ACCESS_DRIVER = "{Microsoft Access Driver (*.mdb)}";
        private const string STR_DATASOURCE_KEY = "DataSource";
        private const string STR_INITCAT_KEY = "InitialCatalog";
        /// <summary>
        /// XML element name under which WriteXml stores DatabaseType and ReadXml looks for it.
        /// </summary>
        private const string STR_DATABASE_TYPE_KEY = "DatabaseType";

        /// <summary>
        /// The only store of connection keys; every key accessor, the getter of ConnectionString,
        /// and WriteXml read from this builder.
        /// </summary>
        private System.Data.Odbc.OdbcConnectionStringBuilder m_csbConnectionStringBuilder = new OdbcConnectionStringBuilder();
        private string m_DatabaseType;
        /// <summary>
        /// Derived only by SetDSNType from the CNType key; until a connection string is set it
        /// keeps the enum's default value.
        /// </summary>
        private DataService.ESCSDSNType m_dstDatasourceType;

        /// <summary>
        /// Cached component name; it may be null after an empty name is assigned while the
        /// component is not sited, and the Name getter then falls back to the site name.
        /// </summary>
        private string m_sName;

        /// <summary>
        /// Chooses the provider in TestConnection and GetConnectionTableNames and the key names
        /// used by UserId and Password; SetIsOleDb sets it only for custom connections.
        /// </summary>
        private bool m_isOleDb = false;

        /// <summary>
        /// Built once in the constructor and returned by both GetProperties overloads.
        /// </summary>
        private System.ComponentModel.PropertyDescriptorCollection m_propsCollection;

        #endregion

        #endregion MemberVariables

        #region Events
        /// <summary>
        /// NonSerialized on the backing fields keeps subscribers out of runtime serialization of
        /// the component.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        [field: NonSerialized()]
        public event EventHandler DataConnectionChanged;

        [field: NonSerialized()]
        public event EventHandler DesignModeChanging;

        [field: NonSerialized()]
        public event EventHandler DesignModeChanged;

        [field: NonSerialized()]
        public event EventHandler Renamed;
        #endregion Events

        #region Constructors

        /// <summary>
        /// The property collection is built after InitializeComponent, so it reflects the fully
        /// constructed instance.
        /// </summary>
        public CDataSourceConnection()
        {
            InitializeComponent();
            CreatePropertyDescriptorCollection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CDataSourceConnection"/> class.
        /// </summary>
        /// <param name="container">The container that will include this component.</param>
        public CDataSourceConnection(IContainer container)
        {
            // Adding to the container can assign Site, which runs the Site setter and its events
            // before InitializeComponent.
            container.Add(this);
            InitializeComponent();
            CreatePropertyDescriptorCollection();
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// When the site changes, DesignModeChanging is raised first, then the new site's name is
        /// copied into the cached name (raising Renamed if it differs), then DesignModeChanged;
        /// clearing the site to null still raises both design-mode events but keeps the cached
        /// name.
        /// </summary>
        public override System.ComponentModel.ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                if (base.Site != value)
                {
                    OnDesignModeChanging();
                    base.Site = value;
                    if (value != null && value.Name != m_sName)
                    {
                        m_sName = value.Name;
                        OnRename();
                    }
                    OnDesignModeChanged();
                }
            }
        }
        [Browsable(false)]
        public bool isOleDb
        {
            get
            {
                return m_isOleDb;
            }
            set
            {
                m_isOleDb = value;
            }
        }

        /// <summary>
        /// The getter always ends with a semicolon, e.g. a builder text "DSN=x" comes back as
        /// "DSN=x;", and an empty builder gives ";".
        /// </summary>
        [Browsable(false)]
        public string ConnectionString
        {
            get
            {
                if (m_csbConnectionStringBuilder.ConnectionString.EndsWith(";"))
                {
                    return m_csbConnectionStringBuilder.ConnectionString;
                }
                else
                {
                    return m_csbConnectionStringBuilder.ConnectionString + ";";
                }
            }
            set
            {
                // The comparison is against the builder's own rebuilt text, so a value that
                // differs only in form still runs the whole setter.
                if (m_csbConnectionStringBuilder.ConnectionString != value)
                {

                    try
                    {
                        
                        // With DatabaseType "Oracle" the builder is not updated, but the DSN type,
                        // file checks, provider probing and PropertyChanged below still run
                        // against the keys already held.
                        if(DatabaseType != "Oracle")
                        {
                            if (value.EndsWith(";"))
                            {
                                m_csbConnectionStringBuilder.ConnectionString = value;
                            }
                            else
                            {
                                m_csbConnectionStringBuilder.ConnectionString = value + ";";
                            }

                        }


                        PropertyChangedEventArgs args = new PropertyChangedEventArgs("ConnectionString");
                        // Must follow the builder update, because the DSN type is read from the
                        // CNType key of the newly parsed string.
                        SetDSNType();

                        // For file DSN or Access types, a path that does not exist is reported and
                        // replaced by whatever GetNewFileDSN returns; a cancelled dialog stores an
                        // empty string.
                        if (m_dstDatasourceType == DataService.ESCSDSNType.scsAccessFileDSN || m_dstDatasourceType == DataService.ESCSDSNType.scsFileDSN)
                        {
                            if (m_dstDatasourceType == DataService.ESCSDSNType.scsFileDSN)
                            {
                                if (!System.IO.File.Exists(GetConnectionParametrValue(STR_FILEDSN_KEY)))
                                {
                                    Log.ShowError("Unable to locate DSN file.  Please locate it.");
                                    SetConnectionParametrValue(STR_FILEDSN_KEY, GetNewFileDSN());
                                }
                            }
                            else
                            {
                                if (!System.IO.File.Exists(GetConnectionParametrValue(STR_ACCESSDBQ_KEY)))
                                {
                                    Log.ShowError("Unable to locate data source.  Please locate it.");
                                    SetConnectionParametrValue(STR_ACCESSDBQ_KEY, GetNewFileDSN());
                                }
                            }
                        }

                        // Opens test connections only when the type is scsCustom; if both
                        // providers fail, the exception reaches the catch below.
                        SetIsOleDb();
                    }
                    catch (Exception exc)
                    {
                        // Parse, dialog and probing failures are all wrapped and handed to
                        // ExceptionProcessor, and the builder may already hold the new text at
                        // that point.
                        ExceptionProcessor.Process(new ApplicationException(ControlsLocalizer.InvalidConnectionString, exc));
                    }

                    // Raised after both success and failure, so listeners always see the
                    // assignment.
                    OnPropertyChanged(new PropertyChangedEventArgs("ConnectionString"));
                }
            }
        }

        [Browsable(false)]
        public OdbcConnectionStringBuilder ConnectionStringBuilder
        {
            get { return m_csbConnectionStringBuilder; }
        }

        /// <summary>
        /// Null when GetService finds no IDataSourceProviderService, which also happens when the
        /// component is not sited.
        /// </summary>
        [Browsable(false)]
        public string[] DataSources
        {
            get
            {
                string[] res = null;

                IDataSourceProviderService oProviderService = GetService(typeof(IDataSourceProviderService)) as IDataSourceProviderService;
                if (oProviderService != null)
                {
                    res = oProviderService.GetDataSourcesNames(this);
                }

                return res;
            }
        }

        [Category("Data")]
        [ReadOnly(true)]
        public DataService.ESCSDSNType DSNType
        {
            get { return m_dstDatasourceType; }
        }

        [Category("Data")]
        [ReadOnly(true)]
        public string DatabaseType
        {
            get { return m_DatabaseType; }
            set { m_DatabaseType = value; }
        }

        #endregion Properties

        #region ICDesigntimeManagerConnection Members
        /// <summary>
        /// The getter never returns null: it uses the cached name, or else the site's name, or else
        /// an empty string.
        /// </summary>
        [Category("Design")]
        public string Name
        {
            get
            {
                string sName = m_sName;
                if (string.IsNullOrEmpty(m_sName))
                {
                    if (Site != null)
                        sName = Site.Name;
                    if (sName == null)
                        sName = "";
                }

                return sName;
            }

            set
            {
                // When sited and the site has another name, the site is renamed first; if that
                // throws, an error is shown or processed and the cached name stays unchanged.
                if (m_sName != value)
                {
                    if (Site != null && Site.Name != value)
                    {
                        try
                        {
                            Site.Name = value;
                        }
                        catch (CNameCreationException ex)
                        {
                            MessageBox.Show(ex.Message, ControlsLocalizer.ApplicationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        catch (Exception ex)
                        {
                            ExceptionProcessor.Process(new ApplicationException(ControlsLocalizer.Error_UnexpectedErrorOccured, ex));
                            return;
                        }
                    }
                    else if (string.IsNullOrEmpty(value))
                        value = null;

                    m_sName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Name"));
                }
            }
        }
        /// <summary>
        /// Reads or writes "UserID" when isOleDb is true and "UID" otherwise; the getter returns
        /// null if the key is absent.
        /// </summary>
        [Category("Data")]
        [ReadOnly(true)]
        public string UserId
        {
            get
            {
                if (isOleDb == true)
                {
                    return GetConnectionParametrValue(STR_OLEDB_USERID_KEY);
                }
                else
                {
                    return GetConnectionParametrValue(STR_USERID_KEY);
                }
            }
            // The write goes through SetConnectionParametrValue, so PropertyChanged carries the
            // key name and not "UserId".
            set
            {
                if (isOleDb == true)
                {
                    SetConnectionParametrValue(STR_OLEDB_USERID_KEY, value);
                }
                else
                {
                    SetConnectionParametrValue(STR_USERID_KEY, value);
                }
            }
        }

        [Browsable(false)]
        public string Password
        {
            get
            {
                if (isOleDb == true)
                {
                    return GetConnectionParametrValue(STR_OLEDB_PASSWORD_KEY);
                }
                else
                {
                    return GetConnectionParametrValue(STR_PASSWORD_KEY);
                }
            }
            set
            {
                if (isOleDb == true)
                {
                    SetConnectionParametrValue(STR_OLEDB_PASSWORD_KEY, value);
                }
                else
                {
                    SetConnectionParametrValue(STR_PASSWORD_KEY, value);
                }
            }
        }

        /// <summary>
        /// Which key is meant depends on the DSN type: Dsn for a system DSN, FileDSN for a file
        /// DSN, and DBQ for an Access file. Other types give null on read and write nothing.
        /// </summary>
        [Category("Data")]
        [ReadOnly(true)]
        public string DSN
        {
            get
            {
                if (m_dstDatasourceType == DataService.ESCSDSNType.scsSystemDSN)
                {
                    return m_csbConnectionStringBuilder.Dsn;
                }
                else if (m_dstDatasourceType == DataService.ESCSDSNType.scsFileDSN)
                {
                    return (string)m_csbConnectionStringBuilder[STR_FILEDSN_KEY];
                }
                else if (m_dstDatasourceType == DataService.ESCSDSNType.scsAccessFileDSN)
                {
                    return (string)m_csbConnectionStringBuilder[STR_ACCESSDBQ_KEY];
                }

                return null;
            }
            // Writes straight into the builder without raising PropertyChanged, then derives the
            // DSN type again.
            set
            {
                if (m_dstDatasourceType == DataService.ESCSDSNType.scsSystemDSN)
                {
                    m_csbConnectionStringBuilder.Dsn = value;
                }
                else if (m_dstDatasourceType == DataService.ESCSDSNType.scsFileDSN)
                {
                    m_csbConnectionStringBuilder[STR_FILEDSN_KEY] = value;
                }
                else if (m_dstDatasourceType == DataService.ESCSDSNType.scsAccessFileDSN)
                {
                    m_csbConnectionStringBuilder[STR_ACCESSDBQ_KEY] = value;
                }

                SetDSNType();
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns true only if Open leaves the connection open; any exception, including an
        /// invalid connection string, gives false.
        /// </summary>
        public bool TestConnection()
        {
            DbConnection conn = null;

            // use Odbc packages or OleDb packages?
            try
            {
                if (isOleDb == false)
                {
                    conn = new OdbcConnection(this.ConnectionString);
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                        return true;
                    }
                }
                else
                {
                    conn = new OleDbConnection(this.ConnectionString);
                    conn.Open();
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Returns table names sorted by TABLE_NAME, followed by view names sorted the same way.
        /// Errors while opening or reading the tables schema reach the caller, and the finally
        /// block closes the connection in every case.
        /// </summary>
        public string[] GetConnectionTableNames()
        {
            string[] res = null;
            DbConnection conn = null;
            try
            {
                if (isOleDb == false)
                {
                    conn = new OdbcConnection(ConnectionString);
                    conn.Open();
                }
                else
                {
                    conn = new OleDbConnection(ConnectionString);
                    conn.Open();
                }
                DataRow[] rows = null;

                DataTable tables = GetTablesSchema(conn);
                // The data source name is compared case-insensitively; for Excel every row of the
                // tables schema is kept without filtering on TABLE_TYPE.
                if (conn.DataSource.ToUpper() == "EXCEL")
                {//why we cannot use the "TABLE_TYPE" form in where condition for excel  
                    rows = tables.Select("", "TABLE_NAME", DataViewRowState.CurrentRows);
                }
                else
                {
                    rows = tables.Select("TABLE_TYPE='TABLE'", "TABLE_NAME", DataViewRowState.CurrentRows);
                }

                try
                {
                    DataRow[] wievs = null;
                    // If the provider has no Views collection or no TABLE_TYPE column, the catch
                    // below returns tables only.
                    wievs = conn.GetSchema("Views").Select("TABLE_TYPE='TABLE' or TABLE_TYPE='VIEW'", "TABLE_NAME", DataViewRowState.CurrentRows);

                    res = new string[wievs.Length + rows.Length];
                    // Example: 3 tables and 2 views give 5 names; indexes 0 to 2 come from rows,
                    // and indexes 3 and 4 come from views 0 and 1.
                    for (int i = 0; i < rows.Length + wievs.Length; i++)
                    {
                        if (i >= rows.Length)
                        {
                            res[i] = Convert.ToString(wievs[i - rows.Length]["TABLE_NAME"]);
                        }
                        else
                        {
                            res[i] = Convert.ToString(((DataRow)rows[i])["TABLE_NAME"]);
                        }
                    }

                }
                catch
                {
                    // Fallback when views could not be read: only the tables.
                    res = new string[rows.Length];

                    for (int i = 0; i < rows.Length; i++)
                    {
                        res[i] = Convert.ToString(((DataRow)rows[i])["TABLE_NAME"]);
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State != System.Data.ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return res;
        }

        #endregion Methods

        #region AuxMethods

        /// <summary>
        /// check the diffrent datasource parametrs of ODBC
        /// </summary>
        private void SetIsOleDb()
        {
            // For custom connections only, tries OLE DB first and keeps it if Open succeeds,
            // otherwise opens ODBC. If ODBC also fails, the exception propagates after the finally
            // block runs; other DSN types leave the flag unchanged.
            DbConnection conn = null;
            if (m_dstDatasourceType == DataService.ESCSDSNType.scsCustom)
            {
                try
                {
                    //thy connecting via "OleDb" (not implemented on Mono, whose OLE DB finalizer ends the process)
                    if (Type.GetType("Mono.Runtime") != null)
                        throw new PlatformNotSupportedException();
                    conn = new OleDbConnection(m_csbConnectionStringBuilder.ConnectionString);
                    conn.Open();
                    m_isOleDb = true;
                }
                catch
                {
                    conn = new OdbcConnection(m_csbConnectionStringBuilder.ConnectionString);
                    conn.Open();
                    m_isOleDb = false;
                }
                finally
                {
                    //We don't want to leave our connection hanging around, we want to close it here.
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// The "Tables" schema of the connection. Mono's ODBC provider has no GetSchema, so there
        /// the tables and views of the connection's database are read from INFORMATION_SCHEMA.
        /// </summary>
        private static DataTable GetTablesSchema(DbConnection conn)
        {
            try
            {
                // The fallback query below maps every type other than VIEW to 'TABLE', so the
                // TABLE_TYPE='TABLE' filter in GetConnectionTableNames still keeps base tables.
                return conn.GetSchema("Tables");
            }
            catch (Exception)
            {
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT TABLE_NAME, CASE TABLE_TYPE WHEN 'VIEW' THEN 'VIEW' ELSE 'TABLE' END AS TABLE_TYPE " +
                    "FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = ?";
                DbParameter schema = cmd.CreateParameter();
                // The positional ? parameter limits the rows to the connection's current database.
                schema.Value = conn.Database;
                cmd.Parameters.Add(schema);
                DataTable tables = new DataTable("Tables");
                using (DbDataReader reader = cmd.ExecuteReader())
                    tables.Load(reader);
                return tables;
            }
        }
        #endregion AuxMethods

        #region Event Triggers
        /// <summary>
        /// The handler is copied to a local variable so that a subscriber removed between the null
        /// check and the call cannot make the call fail.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        protected void OnDataConnectionChanged()
        {
            if (DataConnectionChanged != null)
                DataConnectionChanged(this, EventArgs.Empty);
        }

        protected void OnRename()
        {
            if (Renamed != null)
                Renamed(this, EventArgs.Empty);
        }

        protected void OnDesignModeChanging()
        {
            if (DesignModeChanging != null)
                DesignModeChanging(this, EventArgs.Empty);
        }

        protected void OnDesignModeChanged()
        {
            if (DesignModeChanged != null)
                DesignModeChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Connection String Auxiliary Methods
        /// <summary>
        /// Raises PropertyChanged, named by the key, only when the key is added or its string form
        /// changes. For example, setting UID to its current value raises nothing.
        /// </summary>
        private void SetConnectionParametrValue(string parametrName, string parametrValue)
        {
            Boolean raiseEvent = true;
            if (m_csbConnectionStringBuilder.ContainsKey(parametrName))
            {
                if (Convert.ToString(m_csbConnectionStringBuilder[parametrName]) != parametrValue)
                {
                    m_csbConnectionStringBuilder[parametrName] = parametrValue;
                }
                else
                {
                    raiseEvent = false;
                }
            }
            else
            {
                m_csbConnectionStringBuilder.Add(parametrName, parametrValue);
            }

            if (raiseEvent)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(parametrName);
                OnPropertyChanged(args);
            }
        }

        /// <summary>
        /// Returns null when the key is absent; the cast assumes that any stored value is a string.
        /// </summary>
        private string GetConnectionParametrValue(string parametrName)
        {
            object res = null;
            m_csbConnectionStringBuilder.TryGetValue(parametrName, out res);
            return (string)res;
        }
        #endregion

        #region AuxMethods
        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is cancelled, no file is
        /// picked, or an error is processed. The filter offered depends on the current DSN type.
        /// </summary>
        public string GetNewFileDSN()
        {
            string res = string.Empty;
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();

                fileDialog.AddExtension = true;
                fileDialog.CheckFileExists = true;
                fileDialog.CheckPathExists = true;
                if (m_dstDatasourceType == DataService.ESCSDSNType.scsFileDSN)
                {
                    fileDialog.Filter = "ODBC File data source (*.dsn)|*.dsn|All Files (*.*)|*.*";
                }
                else
                {
                    fileDialog.Filter = "Access File data source (*.mdb,*.accdb)|*.accdb|All Files (*.*)|*.*";
                }
                fileDialog.FilterIndex = 1;
                fileDialog.RestoreDirectory = true;
                fileDialog.Title = "Select the location of the File DSN";
                fileDialog.FileName = string.Empty;

                if (fileDialog.ShowDialog() != DialogResult.Cancel && !string.IsNullOrEmpty(fileDialog.FileName))
                {
                    res = fileDialog.FileName;
                }
            }
            catch (Exception exc)
            {
                ExceptionProcessor.Process(new ApplicationException("Unexpected Error", exc));
            }

            return res;
        }

        /// <summary>
        /// Example: "CNType=2" gives the enum value 2. Non-numeric or negative text throws inside
        /// the conversion and gives scsCustom, and numbers are cast without a range check.
        /// </summary>
        private void SetDSNType()
        {
            if (m_csbConnectionStringBuilder.ContainsKey(STR_CNTYPE_KEY))
            {
                try
                {
                    m_dstDatasourceType = (DataService.ESCSDSNType)Convert.ToUInt32(m_csbConnectionStringBuilder[STR_CNTYPE_KEY]);
                }
                catch
                {
                    m_dstDatasourceType = DataService.ESCSDSNType.scsCustom;
                }
            }
            else
            {
                m_dstDatasourceType = DataService.ESCSDSNType.scsCustom;
            }
        }

        /// <summary>
        /// Passing true skips this class's own ICustomTypeDescriptor, which avoids calling back
        /// into GetProperties. Browsable properties are wrapped for localized display names, and
        /// hidden ones are added unchanged.
        /// </summary>
        private void CreatePropertyDescriptorCollection()
        {
            m_propsCollection = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor prop in System.ComponentModel.TypeDescriptor.GetProperties(this, true))
            {
                PropertyDescriptor cprop = prop;
                if (prop.IsBrowsable == true)
                {
                    cprop = new DisplayNamePropertyDescriptor(prop);
                }
                m_propsCollection.Add(cprop);
            }
        }
        #endregion

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            //return a null reference returns an empty node
            return null;

        }

        /// <summary>
        /// Load contents of node "DataConnection" in xml file
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Consumes the wrapper element, then Name (assigned through the property, so the site
            // may be renamed), an optional DatabaseType, and a ConnectionString element with one
            // child per key.
            reader.ReadStartElement();

            Name = reader.ReadElementString("Name");

            try
            {
                DatabaseType = reader.ReadElementString(STR_DATABASE_TYPE_KEY);
            }
            catch (Exception)
            {
                // This is here to retain database type string content in older template files
                DatabaseType = "";
            }

            OdbcConnectionStringBuilder ns = new OdbcConnectionStringBuilder();

            reader.ReadStartElement("ConnectionString");

            // Reads children until the closing ConnectionString tag; each child's local name is
            // the key and its text is the value.
            while (reader.LocalName != "ConnectionString" || reader.NodeType != XmlNodeType.EndElement)
            {
                string key = reader.LocalName;
                string val = reader.ReadElementString();
                // Password keys are matched case-insensitively, and non-empty values are decrypted
                // before being added.
                if (string.Compare(key, STR_PASSWORD_KEY, true) == 0 || string.Compare(key, STR_OLEDB_PASSWORD_KEY, true) == 0)
                {
                    if (!String.IsNullOrEmpty(val))
                    {
                        val = new EncryptionUtility().Decrypt(val);
                    }
                }
                // WriteXml removes spaces from key names, and these three lowercase names get
                // their spaces back, e.g. element "userid" becomes key "user id".
                if(key.Equals("userid"))
                {
                    key = "user id";
                }
                if(key.Equals("datasource"))
                {
                    key = "data source";
                }
                if(key.Equals("initialcatalog"))
                {
                    key = "initial catalog";
                }
                ns.Add(key, val);
            }
             

            reader.ReadEndElement();

            // Assigned through the property so that DSN type detection, file checks and provider
            // probing all run during loading.
            this.ConnectionString = ns.ConnectionString;

            // Closes the wrapper element opened at the start.
            reader.ReadEndElement();

        }

        /// <summary>
        /// Save contents to node "DataConnection" in xml file
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // No wrapper element is written here, because XmlSerializer writes it around WriteXml;
            // ReadXml consumes it.
            writer.WriteElementString("Name", Name);
            writer.WriteElementString(STR_DATABASE_TYPE_KEY, DatabaseType);

            writer.WriteStartElement("ConnectionString");
            string value;

            foreach (string key in m_csbConnectionStringBuilder.Keys)
            {         
                value = Convert.ToString(m_csbConnectionStringBuilder[key]);
                
                // if we find password temporarily set it as output variable
                if (string.Compare(key, STR_PASSWORD_KEY, true) == 0 || string.Compare(key, STR_OLEDB_PASSWORD_KEY, true) == 0)
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        value = new EncryptionUtility().Encrypt(value);
                    }
                }

                // Spaces are removed because XML element names cannot contain them, e.g. "user id"
                // is written as "userid".
                writer.WriteElementString(key.Replace(" ", ""), value);
            }

            writer.WriteEndElement();
        }
        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Each descriptor member passes true so TypeDescriptor uses default reflection and does
        /// not call back into this class.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// The attribute filter is ignored; the collection built in the constructor is always
        /// returned.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return m_propsCollection;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return m_propsCollection;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container that InitializeComponent creates.
            if (disposing)
            {
                if (components != null && disposing)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion Component Designer generated code
    }
}
