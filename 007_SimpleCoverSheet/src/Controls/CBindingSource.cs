/*
 * Binds a named table and a chosen set of its columns on a CDataSourceConnection to a DataTable,
 * which it exposes to Windows Forms data binding through IListSource and to the designer through a
 * cached property-descriptor set. SetDataSourceConfiguration or the Connection setter leads into
 * Refresh, which checks the stored columns against a one-row preview of the table and then calls
 * LoadData; LoadData builds a SELECT from the columns and the command-line filters and runs it
 * through GetTableData. The m_bHandleEvents flag is shared across these calls so that a whole
 * reconfiguration raises BindingSourceChanged once rather than at each step. Configuration
 * persists through ReadXml and WriteXml, which keep only the connection's name, not the connection
 * object.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using System.Collections.Generic;
using SimpleCoversheet.Controls.PropertyDescriptors;
using SimpleCoversheet.Controls.TypeConverters;
using SimpleCoversheet.Controls.Design;
using SimpleCoversheet.Controls.Utils;
using SimpleCoversheet.ControlsDesigners;
using SimpleCoversheet.Controls.Localization;
using SimpleCoverSheetShared;
using System.Collections.Specialized;

namespace SimpleCoversheet.Controls
{
    #region Class CBindingSource
    /// <summary>
	/// Component, which allows to bind something to some data source.
	/// </summary>
    [CCustomClassName("ClassName_CBindingSource")]
    [CDisplayName("ToolBox_DisplayNameBindingSource")]
    [Designer(typeof(CBindingSourceDesigner))]
    [ToolboxBitmap(typeof(CBindingSource), "Resources.data_table copy.bmp")]
    public class CBindingSource :
        Component, INotifyPropertyChanged, IListSource, IXmlSerializable, ICustomTypeDescriptor, INameableComponent
    {
        #region Fields

        /// <summary>
        /// Null until a connection is set through SetDataSourceConfiguration; while null, Refresh
        /// leaves table, columns and data all null.
        /// </summary>
        private CDataSourceConnection m_dscDataSourceConnection = null;

        /// <summary>
        /// Keeps its value only while a connection is present, because Refresh clears it and
        /// restores it only inside the connection branch.
        /// </summary>
        private string m_sTableName = null;
        /// <summary>
        /// Selected columns; Refresh prunes any that no longer appear in the table preview, and
        /// GetSelectSQLString emits them in this order.
        /// </summary>
        private string[] m_saTableColumns = null;
        private string m_sName = null;
        private string m_sConnectionName = null;
        /// <summary>
        /// Cache for DatabaseType: it is filled from the connection on first read and is not read
        /// from the connection again after that.
        /// </summary>
        private string m_DatabaseType = null;

        private bool m_FilterUnique = false;
		private bool m_tableDataLoaded = false;

        /// <summary>
        /// Starts as an empty table, but Refresh and a failed load can set it to null, so the
        /// IListSource members check for null.
        /// </summary>
        private System.Data.DataTable m_dtDataTable = new System.Data.DataTable();

        /// <summary>
        /// Gate for OnBindingSourceChanged only; the other events fire regardless of it.
        /// </summary>
        private bool m_bHandleEvents = true;
        /// <summary>
        /// Set after the first load error is reported and never reset here, so later load failures
        /// on this instance are silent.
        /// </summary>
        private bool bExShown = false;

        /// <summary>
        /// These flags and the helper object are only stored and exposed here; no method in this
        /// class reads them.
        /// </summary>
        private bool bPrimaryBindingSource = false;
        private bool bChildBindingSource = false;
        private object m_objPrimaryBinderHelper = null;

        #endregion // Fields

        #region Construction

        /// <summary>
        /// The property descriptors are built after InitializeComponent so that the cached set
        /// reflects the fully constructed component.
        /// </summary>
        public CBindingSource()
        {
            InitializeComponent();
            this.CreatePropertyDescriptorCollection();
        }

        public CBindingSource(System.ComponentModel.IContainer container)
        {
            // If the container assigns a site here, the Site setter runs before any event handler
            // can subscribe, so only the name copy has an effect.
            container.Add(this);
            InitializeComponent();
            this.CreatePropertyDescriptorCollection();
        }

        #endregion // End of Constructing - Finalizing

        #region Events

        /// <summary>
		/// Occurs when something is changed and some refresh could be needed.
		/// </summary>
		public event EventHandler BindingSourceChanged;

	    /// <summary>
	    /// Occurs when design mode is about to change.
	    /// </summary>
	    public event EventHandler DesignModeChanging;

	    /// <summary>
	    /// Occurs when design mode is changed.
	    /// </summary>
	    public event EventHandler DesignModeChanged;

        /// <summary>
        /// Occurs when someone requested refresh of the component.
        /// </summary>
		public event RefreshEventHandler Refreshed;

		/// <summary>
		/// Occurs when someone requested a rename of the component.
		/// </summary>
		public event EventHandler Renamed;

        #endregion

        #region Properties

        public override ISite Site
        {
            get
            {
                return base.Site;
            }
            // DesignModeChanging is raised before the site is swapped and DesignModeChanged after
            // it, so handlers see the old site and then the new one.
            set
            {
                if (!object.ReferenceEquals(base.Site, value))
                {
                    OnDesignModeChanging();

                    base.Site = value;

                    // Keeps m_sName in step with the site's name and reports it through Renamed; a
                    // null site keeps the last name.
                    if (value != null && value.Name != this.m_sName)
                    {
                        this.m_sName = value.Name;
                        this.OnRename();
                    }

                    OnDesignModeChanged();
                }
            }
        }

        [Category("Data")]
        public CDataSourceConnection Connection
        {
            get 
            { 
                return m_dscDataSourceConnection; 
            }
            // The setter is private, so callers go through SetDataSourceConfiguration, which also
            // sets the table and columns first.
            private set
            {
                if (!object.ReferenceEquals(m_dscDataSourceConnection, value))
                {
                    // Events are muted during Refresh so that a column-removal notice inside it
                    // does not fire; one notice is raised afterwards instead.
                    bool bOldHandleEvents = m_bHandleEvents;
                    m_bHandleEvents = false;

                    try
                    {
                        m_dscDataSourceConnection = value;
                        this.Refresh();
                    }
                    finally
                    {
                        m_bHandleEvents = bOldHandleEvents;
                    }

                    // Reads the restored value: when SetDataSourceConfiguration has already muted
                    // events, no notice fires here and that caller raises its own.
                    if (m_bHandleEvents)
                    {
                        OnBindingSourceChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Replacing this table does not update the column list or table name; it only changes what
        /// GetList returns.
        /// </summary>
        [Browsable(false)]
        public DataTable BindingSource
        {
            get
            {
                return m_dtDataTable;
            }
            set
            {
                m_dtDataTable = value;
            }
        }

        [Category("Data")]
        [ReadOnly(true)]
        public string DatabaseType
        {
            get
            {
                // Only a null cache is filled; the empty string ReadXml stores for a missing
                // element stays as it is.
                if (m_DatabaseType == null && Connection != null)
                    m_DatabaseType = Connection.DatabaseType;
                return m_DatabaseType;
            }
            set
            {
                m_DatabaseType = value;
            }
        }

        [Category("Design")]
        public string Name
        {
            // Falls back to the site's name, then to an empty string, so the getter never returns
            // null.
            get
            {
                string sName = m_sName;
                if (string.IsNullOrEmpty(m_sName))
                {
                    if (this.Site != null)
                        sName = this.Site.Name;
                    if (sName == null)
                        sName = "";
                }
                return sName;
            }
            set
            {
                if (m_sName != value)
                {
                    // Renaming through the site lets it reject the name; on rejection the error is
                    // shown and m_sName keeps its old value.
                    if (this.Site != null && this.Site.Name != value)
                    {
                        try
                        {
                            this.Site.Name = value;
                        }
                        catch (CNameCreationException ex)
                        {
                            MessageBox.Show(ex.Message, ControlsLocalizer.ApplicationCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        catch (System.Exception ex)
                        {
                            ExceptionProcessor.Process(new ApplicationException(ControlsLocalizer.Error_UnexpectedErrorOccured, ex));
                            return;
                        }
                    }
                    else if (string.IsNullOrEmpty(value))
                    {
                        // Empty names are stored as null only on this path; when a site takes the
                        // new name, an empty value is stored as is.
                        value = null;
                    }

                    m_sName = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Name"));
                }
            }
        }

       [Category("Data")]
       [ReadOnly(true)]
       [TypeConverter(typeof(ReadOnlyArrayConverter))]
       public string[] DataSourceColumns
       {
           get
           {
               return m_saTableColumns;
           }
       }

       [Category("Data")]
       public string TableName
       {
           get
           {
               return m_sTableName;
           }
       }



        [Category("Data")]
        [ReadOnlyAttribute(true)]
        public bool ChildBindingSource
        {
            get
            {
                return bChildBindingSource;
            }
            set
            {
                bChildBindingSource = value;
            }
        }

        [Category("Data")]
        [ReadOnlyAttribute(true)]
        public object PrimaryBinderHelper
        {
            get
            {
                return m_objPrimaryBinderHelper;
            }
            set
            {
                m_objPrimaryBinderHelper = value;
            }
        }

        [Category("Data")]
        [ReadOnlyAttribute(true)]
        public bool PrimaryBindingSource
        {
            get
            {
                return bPrimaryBindingSource;
            }
            set
            {
                bPrimaryBindingSource = value;
            }
        }

        [Browsable(false)]
        public string ConnectionName
        {
            get
            {
                // Without a connection object, for example after ReadXml, the name read from XML
                // is returned instead.
                return (m_dscDataSourceConnection == null) ? m_sConnectionName : m_dscDataSourceConnection.Name;
            }
        }
        #endregion // End of Properties

        #region Methods

        #region Public

        /// <summary>
        /// Changes to the table name or column set are detected first, so that one
        /// BindingSourceChanged is raised after the connection is applied.
        /// </summary>
        public void SetDataSourceConfiguration(CDataSourceConnection connection, string tableName, string[] columnNames)
        {
            bool bConfigurationChanged = false;
            if (this.m_sTableName != tableName)
            {
                bConfigurationChanged = true;
                this.m_sTableName = tableName;
            }

            // Order-insensitive comparison, so only a different set of names counts as a change,
            // not a reordering.
            if (!CompareStringArrays(m_saTableColumns, columnNames))
            {
                bConfigurationChanged = true;
                this.m_saTableColumns = columnNames;
            }
            try
            {
                // Muting here also mutes the Connection setter, because it restores this value
                // when it finishes.
                if (bConfigurationChanged) m_bHandleEvents = false;
                // A new connection object refreshes through its setter; the same object is
                // refreshed directly so the new table and columns are still loaded.
                if (!object.ReferenceEquals(this.Connection, connection))
                {
                    this.Connection = connection;
                }
                else
                {
                    this.Refresh();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                // Events are re-enabled whatever their state was before this call, and any
                // exception from the refresh is discarded.
                m_bHandleEvents = true;
            }

            if (bConfigurationChanged)
            {
                OnBindingSourceChanged();
            }
        }

        /// <summary>
        /// Failures surface as a null m_dtDataTable plus one error report per instance; the
        /// exception is never passed on to the caller.
        /// </summary>
        public void LoadData()
        {
            try
            {
                string sqlString = GetSelectSQLString();
                // While LoaderStatus reports loading, only a one-row preview of the whole table is
                // fetched instead of running the full filtered query.
                if (!LoaderStatus.isLoading)
                    m_dtDataTable = GetTableData(Connection, sqlString, false);
                else
                    m_dtDataTable = GetTableDataPreview(Connection, m_sTableName, 1);

            }
            catch (Exception ex)
            {
                if (!bExShown)
                {
                    ExceptionProcessor.Process(new ApplicationException(ControlsLocalizer.Error_ErrorWhileRetrievingDataFromConnection, ex));
                    bExShown = true;
                }
            }
            // GetTableData returns null instead of throwing on database errors, so a null table is
            // reported here as well.
            if (m_dtDataTable == null && !bExShown)
            {
                ExceptionProcessor.Process(new ApplicationException(ControlsLocalizer.Error_ErrorWhileRetrievingDataFromConnection));
                bExShown = true;
            }

        }

        /// <summary>
        /// Refreshes the component according to current data source configuration.
        /// </summary>
        public void Refresh()
        {
            Refresh(false);
        }

        /// <summary>
        /// Rebuilds the column list against the live table and reloads the data; the Unique
        /// argument has no effect on this path.
        /// </summary>
        public void Refresh(bool Unique)
        {
            string sOldTableName = m_sTableName;
            // The old columns are copied before the fields are cleared; a null column array
            // becomes an empty list.
            List<string> lColumns = new List<string>(this.m_saTableColumns ?? new string[0]);

            // Everything is cleared first, so without a connection the component ends up with no
            // table name, columns or data.
            m_sTableName = null;
            m_saTableColumns = null;
            m_dtDataTable = null;

            if (m_dscDataSourceConnection != null)
            {
                StringCollection tableNamesCollection = new StringCollection();
                try
                {
                    tableNamesCollection.AddRange(m_dscDataSourceConnection.GetConnectionTableNames());
                }
                catch
                {
                }

                // Table names from the connection are collected with errors ignored, and the
                // previous table name is then restored as is.
                m_sTableName = sOldTableName;
                // The one-row preview serves only as column metadata for the pruning loop below.
                System.Data.DataTable columnsRetriever = GetTableDataPreview(m_dscDataSourceConnection, m_sTableName, 1);

                int i = 0;
                bool bColumnRemoved = false;
                // Removing at i without incrementing keeps the index on the next element. Example:
                // columns Id, Name, Old with a preview holding Id and Name leave Id, Name and set
                // bColumnRemoved.
                while (i < lColumns.Count)
                {
                    // A failed preview (null) keeps every stored column rather than dropping them
                    // all.
                    if (columnsRetriever != null)
                    {
                        if (!columnsRetriever.Columns.Contains(lColumns[i]))
                        {
                            bColumnRemoved = true;
                            lColumns.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                    else
                        i++;
                }

                m_saTableColumns = new string[lColumns.Count];
                lColumns.CopyTo(m_saTableColumns);

                // Loads the data with the pruned column list, so the SELECT names only columns the
                // preview confirmed.
                LoadData();

                // Still goes through the m_bHandleEvents gate, so it is silent when called from
                // the Connection setter or a reconfiguration.
                if (bColumnRemoved) OnBindingSourceChanged();
            }
        }

        /// <summary>
        /// Returns false when no columns are set.
        /// </summary>
        public bool ContainsColumn(string columnName)
        {
            bool ret = false;
            if (m_saTableColumns != null)
            {
                for (int i = 0; i < m_saTableColumns.Length; i++)
                {
                    // The string == operator compares ordinally, so the match is case-sensitive.
                    if (m_saTableColumns[i] == columnName)
                    {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }


        #endregion // End of Public methods

        #region Protected

        protected void OnBindingSourceChanged()
        {
            // Only this notification is muted by m_bHandleEvents; the other On methods always
            // raise their events.
            if (m_bHandleEvents && BindingSourceChanged != null)
            {
                BindingSourceChanged(this, EventArgs.Empty);
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        protected void OnRefresh(RefreshEventArgs e)
        {
            if (Refreshed != null)
            {
                Refreshed(e);
            }
        }

        protected void OnRename()
        {
            if (Renamed != null)
            {
                Renamed(this, EventArgs.Empty);
            }
        }

	    protected void OnDesignModeChanging()
	    {
	        if (DesignModeChanging != null)
	        {
	            DesignModeChanging(this, EventArgs.Empty);
	        }
	    }

	    protected void OnDesignModeChanged()
	    {
	        if (DesignModeChanged != null)
	        {
	            DesignModeChanged(this, EventArgs.Empty);
	        }
	    }

        #endregion // End of Protected methods

        #region Private methods

        private string GetSelectSQLString()
        {
            return GetSelectSQLString(false);
        }

        /// <summary>
        /// Example: columns Id and Name, table Orders and filter Status='A' give SELECT [Id],
        /// [Name] FROM [Orders] WHERE [Status] = 'A'.
        /// </summary>
        private string GetSelectSQLString(bool Unique)
        {
             StringBuilder sbSQLString = new StringBuilder("SELECT ");

            // Unique puts the UNIQUE keyword right after SELECT.
            if (Unique)
                sbSQLString.Append("UNIQUE ");

            for (int i = 0; i < m_saTableColumns.Length; i++)
            {
                sbSQLString.Append("[").Append(m_saTableColumns[i]).Append("], ");
            }

            // Removes the trailing comma and space left after the last column.
            sbSQLString.Remove(sbSQLString.Length - 2, 2);
            sbSQLString.Append(" FROM [").Append(m_sTableName).Append("]");

            // Each filter is split at its first '='; the left side becomes a bracketed column name
            // and the right side is appended as literal SQL text.
            if (CommandLine.Instance.Filters.Count > 0)
            {
                sbSQLString.Append(" WHERE ");

                for (int i = 0; i < CommandLine.Instance.Filters.Count; i++)
                {
                    // A filter without '=' makes IndexOf return -1 and Substring throw, which
                    // LoadData catches and reports.
                    sbSQLString.Append("[").Append(CommandLine.Instance.Filters[i].Substring(0, CommandLine.Instance.Filters[i].IndexOf("=")));
                    sbSQLString.Append("] = ");
                    sbSQLString.Append(CommandLine.Instance.Filters[i].Substring(CommandLine.Instance.Filters[i].IndexOf("=") + 1));
                    if ((i + 1)< CommandLine.Instance.Filters.Count)
                    {
                        sbSQLString.Append(" AND ");
                    }
                }

            }


            // For a connection string containing FILEMAKER in any case, the bracket quoting is
            // converted to double quotes.
            if (Connection.ConnectionString.ToUpper().Contains("FILEMAKER"))
            {
                return sbSQLString.ToString().Replace("[", "\"").Replace("]", "\"");
            }
            else
                return sbSQLString.ToString();

        }

        /// <summary>
        /// Runs one query through OLE DB or ODBC as chosen by the connection and returns the filled
        /// table, or null on any failure.
        /// </summary>
        private static DataTable GetTableData(CDataSourceConnection connection, string sqlString, bool isPreview)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(string.Format(ControlsLocalizer.Error_InputParameterCouldNotBeNull, "connection"));
            }

            if (string.IsNullOrEmpty(sqlString))
            {
                throw new ArgumentException("SqlString should be specified.");
            }

            System.Data.DataTable dtTable = null;
            OdbcConnection dbCon = null;
            OleDbConnection oleCon = null;

            try
            {
                if (connection.isOleDb)
                {
                    oleCon = new OleDbConnection(connection.ConnectionStringBuilder.ConnectionString);
                    oleCon.Open();
                    OleDbCommand dbCommand = new OleDbCommand(sqlString, oleCon);
                    // OLE DB binds parameters by position, so the order of the command-line params
                    // must match the placeholders in the SQL.
                    if (CommandLine.Instance.Params.Count > 0)
                    {
                        for (int i = 0; i < CommandLine.Instance.Params.Count; i++)
                        {
                            // Each param is split at its first '='; the text before it is the
                            // parameter name and the text after it is the value, passed as a
                            // string.
                            dbCommand.Parameters.AddWithValue(CommandLine.Instance.Params[i].Substring(0, CommandLine.Instance.Params[i].IndexOf("=")),
                                CommandLine.Instance.Params[i].Substring(CommandLine.Instance.Params[i].IndexOf("=") + 1));
                        }

                    }
                    OleDbDataAdapter dadapter = new OleDbDataAdapter(dbCommand);
                    dtTable = new System.Data.DataTable();
                    dadapter.Fill(dtTable);
                }
                else
                {
                    dbCon = new OdbcConnection(connection.ConnectionStringBuilder.ConnectionString);
                    dbCon.Open();
                    // Brackets are rewritten for the ODBC path only: double quotes for Oracle and
                    // backticks for MySQL; other types keep the brackets.
                    switch (connection.DatabaseType)
                    {
                        case "Oracle": 
                            sqlString = sqlString.Replace("[", "\"").Replace("]", "\""); break;
                        case "MySQL": 
                            sqlString = sqlString.Replace("[", "`").Replace("]", "`"); break;
                        default:
                            break;
                    }
                    OdbcCommand dbCommand = new OdbcCommand(sqlString, dbCon);
                    if (CommandLine.Instance.Params.Count > 0)
                    {
                        for (int i = 0; i < CommandLine.Instance.Params.Count; i++)
                        {
                            dbCommand.Parameters.AddWithValue(CommandLine.Instance.Params[i].Substring(0, CommandLine.Instance.Params[i].IndexOf("=")),
                                CommandLine.Instance.Params[i].Substring(CommandLine.Instance.Params[i].IndexOf("=") + 1));
                        }

                    }
                    OdbcDataAdapter dadapter = new OdbcDataAdapter(dbCommand);
                    dtTable = new System.Data.DataTable();
                    dadapter.Fill(dtTable);
                }
            }
            catch (Exception)
            {
                // Every error, including open, syntax or parameter failures, is turned into a null
                // result, which callers check.
                dtTable = null;
            }
            finally
            {
                // The open connection is closed whether or not the fill succeeded.
                if (!connection.isOleDb)
                {
                    if (dbCon != null && dbCon.State != ConnectionState.Closed)
                        dbCon.Close();
                }
                else
                {
                    if (oleCon != null && oleCon.State != ConnectionState.Closed)
                        oleCon.Close();
                }
            }

            return dtTable;
        }

        /// <summary>
        /// Builds a row-limited query for the dialect in use and runs it through GetTableData; a
        /// negative row count is rejected first.
        /// </summary>
        public static DataTable GetTableDataPreview(CDataSourceConnection connection, string tableName, int numberOfRowsToReturn)
        {
            if (numberOfRowsToReturn < 0)
            {
                throw new ArgumentOutOfRangeException("Number of returned rows could not be negative value.");
            }

            // The default form uses TOP n with a bracketed table name; the cases below replace it
            // for other dialects.
            string sqlString = "SELECT TOP " + numberOfRowsToReturn.ToString() + " * FROM [" + tableName + "]";
            switch (connection.DatabaseType)
            {
                // Oracle limits rows with rownum and MySQL with limit, and both use the table name
                // unquoted.
                case "Oracle": sqlString = "Select * from " + tableName + " where rownum <= " + numberOfRowsToReturn.ToString();
                break;
                case "MySQL": sqlString = "Select * from " + tableName + " limit " +numberOfRowsToReturn.ToString();
                break;
                default:
                    // For a driver name containing SQORA, or a FILEMAKER connection string, the
                    // row limit is dropped; FILEMAKER is checked second, so it wins when both
                    // match.
                    if (connection.ConnectionStringBuilder.Driver.Contains("SQORA"))
                    {
                        sqlString = "SELECT * FROM " + tableName;
                    }
                    if (connection.ConnectionString.ToUpper().Contains("FILEMAKER"))
                    {
                        sqlString = "SELECT * FROM \"" + tableName + "\"";
                    }
                    // A connection string containing SHOWSQL shows the final preview query in a
                    // message box before it runs.
                    if (connection.ConnectionString.ToUpper().Contains("SHOWSQL"))
                    {
                        MessageBox.Show("The SQL String is as follows:\r\n" + sqlString);
                    }
                break;
            }

            return GetTableData(connection, sqlString,true);
        }

        /// <summary>
        /// The same reference or both null counts as equal, one null as different, and otherwise
        /// the lengths must match.
        /// </summary>
        public static bool CompareStringArrays(string[] array1, string[] array2)
        {
            if (ReferenceEquals(array1, array2)) return true;
            if (array1 == null || array2 == null) return false;
            if (array1.Length != array2.Length) return false;

            bool bFound = false;

            // Each element of array1 is searched anywhere in array2, so order does not matter; the
            // loop stops at the first element not found.
            for (int i = 0; i < array1.Length; i++)
            {
                bFound = false;
                for (int k = 0; k < array2.Length; k++)
                {
                    if (array1[i] == array2[k])
                    {
                        bFound = true;
                        break;
                    }
                }
                if (!bFound)
                    break;
            }
            return bFound;
        }

        /// <summary>
        /// Built once per instance in the constructor; GetProperties returns this cached set.
        /// </summary>
        private void CreatePropertyDescriptorCollection()
        {
            this.m_propsCollection = new PropertyDescriptorCollection(null);

            foreach (PropertyDescriptor prop in System.ComponentModel.TypeDescriptor.GetProperties(this, true))
            {
                PropertyDescriptor propDescriptor = prop;
                // Only browsable properties are wrapped in DisplayNamePropertyDescriptor; the
                // others are added unchanged.
                if (prop.IsBrowsable)
                {
                    propDescriptor = new DisplayNamePropertyDescriptor(prop);
                }

                m_propsCollection.Add(propDescriptor);
            }
        }
        #endregion // Private methods
        #endregion // Methods


        #region IListSource Members

        #region IListSource Members

        /// <summary>
        /// False when there is no table, matching the empty list that GetList returns in that case.
        /// </summary>
        bool IListSource.ContainsListCollection
        {
            get
            {
                return m_dtDataTable != null && (m_dtDataTable as IListSource).ContainsListCollection;
            }
        }

        System.Collections.IList IListSource.GetList()
        {
            // Without a table (a failed load, or no connection) the list is empty.
            return m_dtDataTable == null ? new ArrayList() : (m_dtDataTable as IListSource).GetList();
        }

        #endregion

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads elements in the order WriteXml writes them: Name, TableName, the column array,
        /// then ConnectionName and DatabaseType.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            reader.ReadStartElement();

            // Assigning through the Name property can also rename the site and raises
            // PropertyChanged.
            this.Name = reader.ReadElementString("Name");
            m_sTableName = reader.ReadElementString("TableName");

            // Only the name and column list are restored; no connection is attached and no data is
            // loaded.
            m_saTableColumns = Controls.Utils.SerializeHelper.DeserializeStringArray(reader);

            // ConnectionName and DatabaseType may be absent; a read failure stores an empty string
            // instead of throwing.
            try
            {
            m_sConnectionName = reader.ReadElementString("ConnectionName");
            }
            catch (Exception)
            {
                m_sConnectionName = "";
            }
            try
            {
                m_DatabaseType = reader.ReadElementString("DatabaseType");
            }
            catch
            {
                m_DatabaseType = "";
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// The connection is written by name only, and DatabaseType is read through its getter,
        /// which may fill the cache from the connection.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString("Name", this.Name);
            writer.WriteElementString("TableName", m_sTableName);
            Controls.Utils.SerializeHelper.SerializeStringArray(writer, m_saTableColumns, "DataSourceColumns");

            writer.WriteElementString("ConnectionName", this.ConnectionName);
            writer.WriteElementString("DatabaseType", this.DatabaseType);
        }

        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Passing true tells TypeDescriptor to skip this object's own ICustomTypeDescriptor, which
        /// avoids calling back into these methods without end.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Filled by CreatePropertyDescriptorCollection in the constructor.
        /// </summary>
        private PropertyDescriptorCollection m_propsCollection = null;

        /// <summary>
        /// The attribute filter is ignored; the same cached set is returned for every call.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return m_propsCollection;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return m_propsCollection;
        }

        /// <summary>
        /// Each descriptor in the cached set reads and writes this component itself.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion IListSource Members

        #region Class dispose
        /// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the data table is not disposed.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion // End of Class CBindingSource
    }
}
