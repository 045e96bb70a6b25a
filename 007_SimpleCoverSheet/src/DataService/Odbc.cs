/*
 * Wraps the native ODBC driver manager through P/Invoke to list data source names, installed
 * drivers and SQL Server instances, and to run a driver's connection dialog to get a connection
 * string. Each public method allocates its own environment handle, sets it to ODBC 3 behaviour,
 * makes the enumeration or connect call, and frees its handles in a finally block; if a setup step
 * fails, the result is empty. Loading the type runs GetDrivers from the static initializer to
 * choose the Access driver text, so the first use of the class already calls into odbc32.dll.
 * IsSqlError puts diagnostic records into the shared static SqlErrors list.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
using System.Data.Odbc;
using SimpleCoversheet.Controls.Localization;
using SimpleCoversheet.Controls.Utils;

namespace DataService
{
	public class Odbc
	{
        #region "constants"

        /// <summary>
        /// Prefixes for connection strings that name a system or user DSN or a file DSN; callers
        /// append the name or path.
        /// </summary>
        public const string CONNECTION_STRING_BASE_SYSTEM_DSN = "DSN=";
		public const string CONNECTION_STRING_BASE_FILE_DSN = "FileDSN=";
		public const string CONNECTION_STRING_BASE_START_ACCESS_FILE = "FIL=MS Access;";

        /// <summary>
        /// This field must stay above the next one. Static initializers run in text order, so this
        /// false is set first and GetMsAccessDatabaseString can then set it to true; if the two
        /// were swapped, the false would overwrite the detected value.
        /// </summary>
        public static bool HasACCDB_Access2007Support = false;
        /// <summary>
        /// Ends with "DBQ=" so that a database file path can be appended directly.
        /// </summary>
        public static string CONNECTION_STRING_BASE_ACCESS_FILE = GetMsAccessDatabaseString();

		// drivers
		public const string MSAccess = "Microsoft Access Driver (*.mdb)";
		/// <summary>
		/// These names are compared exactly with the descriptions the driver manager reports, so
		/// spelling and spacing must match the installed driver.
		/// </summary>
		public const string MSAccess2007 = "Microsoft Access Driver (*.mdb, *.accdb)";
		public const string MSExcel = "Microsoft Excel Driver (*.xls)";
		public const string MSText = "Microsoft Text Driver (*.txt; *.csv)";
		public const string MSdBase = "Microsoft dBase Driver (*.dbf)";
		public const string MSdBaseVFP = "Microsoft dBase VFP Driver (*.dbf)";
		public const string MSFoxPro = "Microsoft FoxPro VFP Driver (*.dbf)";
		public const string MSParadox = "Microsoft Paradox Driver (*.db)";
		public const string MSOracle = "Microsoft ODBC for Oracle";
		public const string MSSQLServer = "SQL Server";

		// misc
		private const short NTS = -3;
		/// <summary>
		/// Buffer capacities are passed as short lengths. SERVER_SIZE is short.MaxValue, the
		/// largest length that parameter can carry, because the browse result can list many
		/// servers.
		/// </summary>
		private const short BUFFER_SIZE = 1024;
		private const short SERVER_SIZE = 32767;
		private const short ERROR_SIZE = 512;

        /// <summary>
        /// The numeric values follow the ODBC C API constants and are passed to the native
        /// functions unchanged.
        /// </summary>
        private enum SqlVersion : int
		{
			Odbc2 = 2,
			Odbc3 = 3
		}	
		/// <summary>
		/// IsSqlSuccess counts only Success and SuccessWithInfo as success; GetServers also accepts
		/// NeedData on its own.
		/// </summary>
		private enum SqlReturn : short
		{
			Success = 0,
			SuccessWithInfo = 1,
			NeedData = 99,
			NoData = 100,
			Error = -1,
			InvalidHandle = -2
		}
        private enum SqlAttr : int
		{ 
            OdbcVersion = 200
		}
		/// <summary>
		/// FirstUser and FirstSystem restrict DSN enumeration to user or system data sources; Next
		/// continues from the previous call.
		/// </summary>
		public enum SqlFetch : short
		{
			Next = 1,
			First = 2,
			Absolute = 5,
			Relative = 6,
			FirstUser = 31,
			FirstSystem = 32
		}
		/// <summary>
		/// Completion mode for SQLDriverConnect: NoPrompt never shows a dialog, Complete and
		/// CompleteRequired prompt only when information is missing, and Prompt always shows it.
		/// </summary>
		public enum SqlDriver : int
		{
			NoPrompt = 0,
			Complete = 1,
			Prompt = 2,
			CompleteRequired = 3
		}
		/// <summary>
		/// Env handles are the root; Dbc handles are allocated from an Env and must be freed before
		/// it.
		/// </summary>
		private enum SqlHandle : short
		{
			Env = 1,
			Dbc = 2,
			Stmt = 3,
			Desc = 4
		}
		#endregion

		#region "globals"
		/// <summary>
		/// IsSqlError replaces this with a new list on every call, so it holds only the latest
		/// diagnostics; being static, it is shared by all callers.
		/// </summary>
		public static ArrayList SqlErrors;
		#endregion

		#region "dll imports"
		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLAllocHandle(SqlHandle HandleType, IntPtr InputHandle, out IntPtr OutputHandle);
        	
		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLSetEnvAttr(IntPtr EnvironmentHandle, SqlAttr Attribute, IntPtr ValuePtr, int StrLength);

		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLDataSources(IntPtr EnvironmentHandle, SqlFetch Direction, StringBuilder ServerName, short BufferLength1, out short NameLength1Ptr, StringBuilder Description, short BufferLength2, out short NameLength2Ptr);
		
		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLDrivers(IntPtr EnvironmentHandle, SqlFetch Direction, StringBuilder DriverDescription, short BufferLength1, out short DescriptionLengthPtr, StringBuilder DriverAttributes, short BufferLength2, out short AttributesLengthPtr);

		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLBrowseConnect(IntPtr ConnectionHandle, string InConnectionString, short StringLength1, StringBuilder OutConnectionString, short BufferLength, out short StringLength2Ptr);

		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLDriverConnect(IntPtr ConnectionHandle, IntPtr hWnd, string InConnectionString, short StringLength1, StringBuilder OutConnectionString, short BufferLength, out short StringLength2Ptr, SqlDriver DriverCompletion);

		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLDisconnect(IntPtr ConnectionHandle);

		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLFreeHandle(SqlHandle HandleType, IntPtr Handle);

        [DllImport("odbc32.dll")]
        private static extern SqlReturn SQLGetDiagRec(SqlHandle HandleType, IntPtr Handle, short RecNumber, StringBuilder SqlState, out int NativeErrorPtr, StringBuilder MessageText, short BufferLength, out short TextLengthPtr);

		[DllImport("odbc32.dll")]
		private static extern SqlReturn SQLGetDiagField(SqlHandle HandleType, IntPtr Handle, short RecNumber, short DiagIdentifier, IntPtr DiagInfoPtr, short BufferLength, out short StringLengthPtr);

		[DllImport("user32.dll")]
		private static extern IntPtr GetDesktopWindow();
		#endregion

		#region "methods"
		/// <summary>
		/// Lists both user and system DSNs, starting from the first entry.
		/// </summary>
		public static string[] GetDSN()
		{ return GetDSN(SqlFetch.First); }

		public static string[] GetDSN(Odbc.SqlFetch direction)
		{
			ArrayList dsnNames = new ArrayList();	
			IntPtr henv = IntPtr.Zero;
			
			try
			{
				// ODBC requires the version attribute to be set on the environment before the
				// handle is used, so if either call fails, enumeration is skipped and the array
				// comes back empty.
				if( IsSqlSuccess( SQLAllocHandle(Odbc.SqlHandle.Env, henv, out henv) ) &&
					IsSqlSuccess( SQLSetEnvAttr( henv, Odbc.SqlAttr.OdbcVersion, (IntPtr)SqlVersion.Odbc3, 0 ) ) )
				{
					StringBuilder serverName = new StringBuilder( Odbc.BUFFER_SIZE );
					StringBuilder description = new StringBuilder( Odbc.BUFFER_SIZE );
					
					short bufferLength1 = (short)serverName.Capacity;
					short nameLength1 = 0;
					short bufferLength2 = (short)description.Capacity;
					short nameLength2 = 0;

					// Any direction other than the three "first" values is replaced by First,
					// because enumeration has to start at the beginning; the loop then switches to
					// Next.
					switch( direction )
					{
						case Odbc.SqlFetch.First:
						case Odbc.SqlFetch.FirstSystem:
						case Odbc.SqlFetch.FirstUser:
							break;
						default:
							direction = Odbc.SqlFetch.First;
							break;
					}

					// The loop stops on NoData after the last source, or on any error, keeping
					// what was collected so far.
					while( IsSqlSuccess( SQLDataSources( henv, direction, serverName, bufferLength1, out nameLength1, description, bufferLength2, out nameLength2 ) ) )
					{
						direction = Odbc.SqlFetch.Next;
						// If the reported length fits the buffer, it is used as the substring
						// length; otherwise the whole builder content, already cut at capacity, is
						// taken.
						dsnNames.Add( serverName.ToString( 0, ( bufferLength1 > nameLength1 ? nameLength1 : serverName.Length ) ) );
					}
				}
			}
			finally
			{
				// This method has no catch, so after the handle is freed an exception reaches the
				// caller.
				if( henv != IntPtr.Zero ) { SQLFreeHandle(Odbc.SqlHandle.Env, henv); }
			}

			return (string[])dsnNames.ToArray(typeof(string));
		}

		/// <summary>
		/// Returns driver descriptions only; the attributes buffer is filled but not read. Errors
		/// are passed to ExceptionProcessor, and whatever was collected before the error is
		/// returned.
		/// </summary>
		public static string[] GetDrivers()
		{
            ArrayList drivers = new ArrayList();
            IntPtr henv = IntPtr.Zero;

            try
            {
                if (IsSqlSuccess(SQLAllocHandle(Odbc.SqlHandle.Env, henv, out henv)) &&
                    IsSqlSuccess(SQLSetEnvAttr(henv, Odbc.SqlAttr.OdbcVersion, (IntPtr)SqlVersion.Odbc3, 0)))
                {
                    SqlFetch sqlFetch = Odbc.SqlFetch.First;
                    StringBuilder driverDescription = new StringBuilder(Odbc.BUFFER_SIZE);
                    StringBuilder driverAttributes = new StringBuilder(Odbc.BUFFER_SIZE);

                    short bufferLength1 = (short)driverDescription.Capacity;
                    short attributesLength1 = 0;
                    short bufferLength2 = (short)driverAttributes.Capacity;
                    short attributesLength2 = 0;

                    while (IsSqlSuccess(SQLDrivers(henv, sqlFetch, driverDescription, bufferLength1, out attributesLength1, driverAttributes, bufferLength2, out attributesLength2)))
                    {
                        sqlFetch = Odbc.SqlFetch.Next;
                        // attributesLength1 holds the description length reported by the driver
                        // manager and is used the same way as in GetDSN.
                        drivers.Add(driverDescription.ToString(0, (bufferLength1 > attributesLength1 ? attributesLength1 : driverDescription.Length)));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionProcessor.Process(
                    new ApplicationException(ControlsLocalizer.Error_UnexpectedErrorOccured, ex)
                    );
            }
            finally
            {
                if (henv != IntPtr.Zero) { SQLFreeHandle(Odbc.SqlHandle.Env, henv); }
            }

            return (string[])drivers.ToArray(typeof(string));
        }

		/// <summary>
		/// Lists SQL Server instances by starting a browse connection that names only the driver;
		/// the driver replies with what it still needs, including the available servers.
		/// </summary>
		public static string[] GetServers()
		{
			ArrayList servers = new ArrayList();
			IntPtr henv = IntPtr.Zero;
			IntPtr hdbc = IntPtr.Zero;

            try
            {
                if (IsSqlSuccess(SQLAllocHandle(Odbc.SqlHandle.Env, henv, out henv)) &&
                    IsSqlSuccess(SQLSetEnvAttr(henv, Odbc.SqlAttr.OdbcVersion, (IntPtr)SqlVersion.Odbc3, 0)) &&
                    IsSqlSuccess(SQLAllocHandle(Odbc.SqlHandle.Dbc, henv, out hdbc)))
                {
                    StringBuilder outConnectionString = new StringBuilder(Odbc.SERVER_SIZE);
                    SqlReturn sr;

                    short bufferLength01 = (short)outConnectionString.Capacity;
                    short length01 = 0;

                    string inConnectionString = "Driver={" + Odbc.MSSQLServer + "}";
                    sr = SQLBrowseConnect(hdbc, inConnectionString, (short)inConnectionString.Length, outConnectionString, bufferLength01, out length01);
                    // NeedData is the expected result, because browsing stops before a connection
                    // is made, so it is accepted along with success.
                    if (IsSqlSuccess(sr) || sr == SqlReturn.NeedData)
                    {
                        if (length01 > 0)
                        {
                            string connStr = outConnectionString.ToString(0, (bufferLength01 > length01 ? length01 : outConnectionString.Length));

                            // Captures the text between "Server={" and the next closing brace,
                            // ignoring case; e.g. "SERVER:Server={SRV1, SRV2};UID:Login ID=?"
                            // yields "SRV1" and "SRV2" after the split on commas and the trim.
                            string regexSearch = "Server={(?'Server'.*?)}";
                            Regex r = new Regex(regexSearch, RegexOptions.IgnoreCase | RegexOptions.Singleline);

                            foreach (Match match in r.Matches(connStr))
                            {
                                string[] serverList = match.Result("${Server}").Split(',');

                                for (int i = 0; i < serverList.Length; i++)
                                {
                                    servers.Add(serverList[i].Trim());
                                }
                            }

                            // Ends the browse session before the handles are freed in finally.
                            SQLDisconnect(hdbc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionProcessor.Process(
                    new ApplicationException(ControlsLocalizer.Error_UnexpectedErrorOccured, ex)
                    );
            }
            finally
            {
                // The connection handle is freed before the environment it was allocated from.
                if (hdbc != IntPtr.Zero) { SQLFreeHandle(Odbc.SqlHandle.Dbc, hdbc); }
                if (henv != IntPtr.Zero) { SQLFreeHandle(Odbc.SqlHandle.Env, henv); }
            }

			return (string[])servers.ToArray(typeof(string));
		}

		public static string GetConnection(IntPtr hWnd, string driver)
		{ return GetConnection(hWnd, driver, Odbc.SqlDriver.Complete); }

		/// <summary>
		/// The driver argument is passed as the input connection string, and sd decides whether a
		/// dialog is shown. On success the completed connection string is returned and the
		/// connection is closed at once; cancel or failure returns an empty string.
		/// </summary>
		public static string GetConnection(IntPtr hWnd, string driver, Odbc.SqlDriver sd)
		{
			string connStr = string.Empty;
			IntPtr henv = IntPtr.Zero;
			IntPtr hdbc = IntPtr.Zero;

            try
            {
                if (IsSqlSuccess(SQLAllocHandle(Odbc.SqlHandle.Env, henv, out henv)) &&
                    IsSqlSuccess(SQLSetEnvAttr(henv, Odbc.SqlAttr.OdbcVersion, (IntPtr)SqlVersion.Odbc3, 0)) &&
                    IsSqlSuccess(SQLAllocHandle(Odbc.SqlHandle.Dbc, henv, out hdbc)))
                {
                    StringBuilder outConnectionString = new StringBuilder(Odbc.BUFFER_SIZE);

                    short bufferLength01 = (short)outConnectionString.Capacity;
                    short length02 = 0;

                    // When no owner window is given, the desktop window becomes the parent of any
                    // driver dialog.
                    if (hWnd == IntPtr.Zero) { hWnd = GetDesktopWindow(); }

                    // Null is replaced so that reading Length for the string length argument
                    // cannot throw.
                    if (driver == null) { driver = string.Empty; }

                    // A returned length of zero counts as failure, so an empty completed string is
                    // never returned as a result.
                    if (IsSqlSuccess(SQLDriverConnect(hdbc, hWnd, driver, (short)driver.Length, outConnectionString, bufferLength01, out length02, sd)) && length02 > 0)
                    {
                        connStr = outConnectionString.ToString(0, (bufferLength01 > length02 ? length02 : outConnectionString.Length));
                        SQLDisconnect(hdbc);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionProcessor.Process(
                    new ApplicationException(ControlsLocalizer.Error_UnexpectedErrorOccured, ex)
                    );
            }
            finally
            {
                if (hdbc != IntPtr.Zero) { SQLFreeHandle(Odbc.SqlHandle.Dbc, hdbc); }
                if (henv != IntPtr.Zero) { SQLFreeHandle(Odbc.SqlHandle.Env, henv); }
            }

			return connStr;
		}

		/// <summary>
		/// Only the two success codes give true; NeedData, NoData and errors count as failure.
		/// </summary>
		private static bool IsSqlSuccess( SqlReturn sr )
		{
			if( (short)sr == 0 || sr == Odbc.SqlReturn.SuccessWithInfo )
			{ return true; }
			return false;
		}

		/// <summary>
		/// Reads the diagnostic records for the given handle into SqlErrors as OdbcError objects
		/// and returns true when it finds at least one; for a success code it reads nothing and
		/// returns false.
		/// </summary>
		private static bool IsSqlError( SqlHandle HandleType, IntPtr Handle, SqlReturn sr )
		{
			// Room for the five-character SQLSTATE plus its terminator.
			StringBuilder outSqlState = new StringBuilder(8);
			StringBuilder outMessageText = new StringBuilder(Odbc.ERROR_SIZE);
            string source = string.Empty;
            string headerErr = string.Empty;
            string context = string.Empty;
			
			int nativeErr = 0;
			short bufferLength = (short)outMessageText.Capacity;
			short textLength = 0;
			short recNumber = 0;
			SqlErrors = new ArrayList();

			if( IsSqlSuccess(sr) ) { return false; }
			
			// Record numbers start at 1 because of the pre-increment; the loop ends when
			// SQLGetDiagRec stops succeeding, normally with NoData after the last record.
			while( IsSqlSuccess( SQLGetDiagRec( HandleType, Handle, ++recNumber, outSqlState, out nativeErr, outMessageText, bufferLength, out textLength ) ) )
			{
				context = outSqlState.ToString();
				// headerErr is the message text and context the SQLSTATE, while source stays
				// empty; all three go to the non-public constructor by position in that order.
				headerErr = outMessageText.ToString( 0, ( bufferLength > textLength ? textLength : outMessageText.Length ) );

				// use reflection to get internal constructor for the OdbcError object
				SqlErrors.Add(
					typeof(OdbcError).InvokeMember(
					null, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.CreateInstance, null, null, 
					new object[] { 
									 source,
									 headerErr,
									 context,
									 nativeErr 
								 })
					);
			}

			if( SqlErrors.Count <= 0 )
			{ return false; }
			return true;
		}
        /// <summary>
        /// Prefers the driver that also opens .accdb files when it is installed and records that in
        /// HasACCDB_Access2007Support; otherwise it uses the .mdb-only driver. It runs once, during
        /// static initialization.
        /// </summary>
        private static string GetMsAccessDatabaseString()
        {
            string[] drivers = Odbc.GetDrivers();
            string odbcDrivers = Odbc.MSAccess;

            for (int i = 0; i < drivers.Length; i++)
            {
                if (drivers[i] == Odbc.MSAccess2007)
                {
                    odbcDrivers = Odbc.MSAccess2007;
                    Odbc.HasACCDB_Access2007Support = true;
                    break;
                }
            }

            // The tripled braces produce literal braces around the driver name, e.g. "FIL=MS
            // Access;Driver={Microsoft Access Driver (*.mdb)};DBQ=".
            return string.Format("FIL=MS Access;Driver={{{0}}};DBQ=", odbcDrivers);
        }

		#endregion
	}
}
