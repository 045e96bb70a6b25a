/*
 * Writes timestamped, tagged log lines to a text file that stays open through one StreamWriter,
 * and keeps that file under a size limit by rewriting it. The public Write methods turn text or
 * exceptions into CLogMessage lists, and each of them ends in the three-argument WriteLogMessages.
 * That method writes under a lock and calls TruncateLog once the file grows past the limit.
 * TruncateLog writes the stored header to a "_tmp" file, copies the newest tail of the old log
 * after it, swaps the two files with File.Replace and reopens the log stream. Append must be set
 * before LogFile, because the LogFile setter opens the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Security;
using System.Security.Principal;
using System.Reflection;
using System.Runtime.CompilerServices;
using LanleTor.Properties;
using System.Collections.Generic;

using CIO = LanleTor.CIO;

namespace LanleTor
{
	/// <summary>
	/// Each instance also puts an AssertTrace at the front of Trace.Listeners, so Trace output and
	/// failed asserts from anywhere in the process reach this log.
	/// </summary>
	public class CLogEx
	{
		#region Constants
			private const string MSG_INFO = "[INF]";
			private const string MSG_ERROR = "[ERR]";
			private const string MSG_WARNING = "[WRN]";
			private const string MSG_HEADER = "[HDR]";
			private const string MSG_SEPARATOR = "[SEP]";
			private const string MSG_ASSERT = "[ASR]";
			
			/// <summary>
			/// The limit is in kilobytes, and the size check divides the file length by 1024 before
			/// comparing.
			/// </summary>
			public const int DEFAULT_FILE_SIZE_LIMIT = 256;
			public const int MIN_LOG_FILE_SIZE = 8;
			public const int MAX_LOG_FILE_SIZE = 1048576;
			/// <summary>
			/// Percentage of the limit kept after a truncation. With the default 256 KB limit this
			/// is 256 * 30 / 100 = 76 KB, using integer arithmetic.
			/// </summary>
			private const int DEFAULT_OVERSIZE_DROP_PERCENT = 30;
			private const int SEPARATOR_LENGTH = 60;
			private const int MAX_FILES = 1000;
			/// <summary>
			/// OpenLogStream, OpenTempStream and GetFileStream try this many times and sleep
			/// LOCK_WAIT milliseconds after each failure. They therefore give up after about 50 *
			/// 100 ms = 5 seconds.
			/// </summary>
			private const int LOCK_TRIES = 50;
			private const int LOCK_WAIT = 100;
		#endregion
		#region enums
			public enum E_MessageType
			{
				Info,
				Error,
				Warning,
				Header,
				Separator,
				Assert
			}

			public enum E_SeparatorType
			{
				Asterisks,
				Slashes,
				Exclamations,
				Sharps
			}

			/// <summary>
			/// At Normal, only Write output is kept. Detailed adds WriteDetailed output. Debug adds
			/// WriteDebug output and Debug-level separators.
			/// </summary>
			public enum E_Detail
			{
				Normal,
				Detailed,
				Debug
			}
		#endregion
		#region Private Classes
			/// <summary>
			/// An ordered batch of messages written together. Add(CLogMessages) copies the other
			/// list's items, so smaller batches can be merged into a larger one.
			/// </summary>
			private class CLogMessages
			{
                private List<CLogMessage> m_Messages = new List<CLogMessage>();

                public int Count
                {
					get { return m_Messages.Count; }
                }

				/// <summary>
				/// Sums the formatted lengths in characters, without line terminators. Every read
				/// re-formats each message with the current time.
				/// </summary>
				public int MessagesLenght
				{
					get { return GetMessagesLength(); }
				}

				public CLogMessage this[int iIndex]
				{
					get { return m_Messages[iIndex]; }
				}

				public void Add(CLogMessage Message)
				{
					m_Messages.Add(Message);
				}

				public void Add(CLogMessages Messages)
				{
					for (int iNum = 0; iNum < Messages.Count; iNum++)
					{
						m_Messages.Add(Messages[iNum]);
					}
				}

				public void Insert(int iIndex, CLogMessage Message)
				{
					m_Messages.Insert(iIndex, Message);
				}

				public void Clear()
				{
					m_Messages.Clear();
				}

				private int GetMessagesLength()
				{
					int iLenght = 0;

					for (int iNum = 0; iNum < m_Messages.Count; iNum++)
					{
						iLenght += m_Messages[iNum].FormattedMessage.Length;
					}

					return iLenght;
				}
			}

			private class CLogMessage
			{
				public E_MessageType m_Type;
				public string m_sTime = string.Empty;
				public string m_sMessage = string.Empty;
				private E_Detail m_Detalization;

				public CLogMessage()
				{
				}

				public CLogMessage(E_MessageType Type)
				{
					m_Type = Type;
				}

				public CLogMessage(E_MessageType Type, E_Detail Detalization)
				{
					m_Type = Type;
					m_Detalization = Detalization;
				}

				public CLogMessage(E_MessageType Type, E_Detail Detalization, string sMessage)
				{
					m_Type = Type;
					m_Detalization = Detalization;
					m_sMessage = sMessage;
				}

				public string Time
				{
					get { return m_sTime; }

					set
					{
						if (m_sTime == value)
						{
							return;
						}

						m_sTime = value;
					}
				}

				public E_MessageType Type
				{
					get { return m_Type; }

					set
					{
						if (m_Type == value)
						{
							return;
						}

						m_Type = value;
					}
				}

				public string Message
				{
					get { return m_sMessage; }

					set
					{
						if (m_sMessage == value)
						{
							return;
						}

						m_sMessage = value;
					}
				}

				public string FormattedMessage
				{
					get { return GetFormattedMessage(); }
				}

				public E_Detail Detalization
				{
					get { return m_Detalization; }
					set { m_Detalization = value; }
				}

				/// <summary>
				/// Produces lines shaped like "[yyyy-MM-dd, HH-mm-ss] [INF] text". The time is read
				/// when the message is formatted, which happens when it is written, so header lines
				/// copied during a truncation carry the time of the copy.
				/// </summary>
				private string GetFormattedMessage()
				{
					return string.Format("{0} {1} {2}", GetTime(), GetMessageType(), m_sMessage);
				}

				private string GetMessageType()
				{
					switch (m_Type)
					{
						case E_MessageType.Info:
							return MSG_INFO;
						case E_MessageType.Header:
							return MSG_HEADER;
						case E_MessageType.Separator:
							return MSG_SEPARATOR;
						case E_MessageType.Warning:
							return MSG_WARNING;
						case E_MessageType.Error:
							return MSG_ERROR;
						case E_MessageType.Assert:
							return MSG_ASSERT;
						default:
							Trace.Fail(Resources.ASSERT_INCORRECT_MESSAGE_TYPE);
							return MSG_ASSERT;
					}
				}

				private string GetTime()
				{
					return DateTime.Now.ToString("[yyyy-MM-dd, HH-mm-ss]");
				}
			}

			/// <summary>
			/// Sends text this listener receives through WriteLine into the log as Assert lines.
			/// These lines are framed by exclamation separators, and the separators appear only at
			/// Debug detail.
			/// </summary>
			private class AssertTrace : DefaultTraceListener
			{
				private CLogEx m_Log;

				public AssertTrace(CLogEx Log)
				{
					m_Log      = Log;
				}

				public override void WriteLine(string sMessage)
				{
					m_Log.WriteSeparator(E_SeparatorType.Exclamations, E_Detail.Debug);
					CLogMessages Messages = m_Log.GetLogMessages(sMessage, E_MessageType.Assert);

					m_Log.WriteLogMessages(Messages);
					m_Log.WriteSeparator(E_SeparatorType.Exclamations, E_Detail.Debug);
				}
			}
		#endregion
		#region Variables
		   /// <summary>
		   /// Holds the lines built by CreateDefaultHeader plus any added by AddHeader. They are
		   /// written again at the top of the file after each truncation.
		   /// </summary>
		   private CLogMessages m_Header;
		   private CIO.CFile m_LogFile;
		   private CIO.CFile m_OriginalLogFile;
		   private bool m_bAppend;
		   private bool m_bResetHeader = true;
		   private bool m_bCreateNewIfBlocked = false;
		   /// <summary>
		   /// True only while TruncateLog runs. WriteLogMessages then skips the size check, so
		   /// header writes to the temp file cannot start a second truncation. WriteHeader also
		   /// adds a "Skipped..." line while it is set.
		   /// </summary>
		   private bool m_bTruncating = false;
		   private E_Detail m_Detalization = E_Detail.Debug;
		   /// <summary>
		   /// This field is static, so all instances share it. It starts at -1 and each LogFile
		   /// assignment resets it to 0. Each truncation attempt adds one, whether the attempt
		   /// succeeds or fails.
		   /// </summary>
		   private static int ms_iTruncatesCount = -1;
		   private int m_iLogFileSizeLimit = DEFAULT_FILE_SIZE_LIMIT;
		   /// <summary>
		   /// Kilobytes of the newest log content kept by a truncation. The LogFileSizeLimit setter
		   /// recomputes it.
		   /// </summary>
		   private int m_iRemainSize = DEFAULT_FILE_SIZE_LIMIT * DEFAULT_OVERSIZE_DROP_PERCENT / 100;
		   private bool m_bLockFile = true;
		   private StreamWriter m_LogStream;
		   private StreamWriter m_TempStream;
		   /// <summary>
		   /// Set by a completed truncation. WriteLogMessages then runs one full garbage collection
		   /// outside the lock and clears the flag.
		   /// </summary>
		   private bool m_bCollectGarbage;
		   private AssertTrace m_Trace;
		#endregion
		#region Construction & Destruction
			public CLogEx()
			{
				m_Header = new CLogMessages();

				m_Trace = new AssertTrace(this);
				// Turns off the assert dialog of this listener, so asserts are reported through
				// the log rather than by a dialog from this listener.
				m_Trace.AssertUiEnabled = false;

				// Index 0 puts this listener ahead of the listeners already registered.
				Trace.Listeners.Insert(0, m_Trace);
			}

			public CLogEx(CIO.CFile LogFile) : this()
			{
				this.LogFile = LogFile;
			}

			~CLogEx()
			{
				// Removes the first listener only when another one remains, so at least one
				// listener is left.
				if (Trace.Listeners.Count > 1)
				{
					Trace.Listeners.RemoveAt(0);
				}
			}
		#endregion
		#region Public Properties
			public CIO.CFile LogFile
			{
				get { return m_LogFile; }

				// The old stream is closed first so that Check can open the new file. Check
				// creates or empties the file when Append is false and writes the started or
				// appended banner. CreateDefaultHeader relies on Check having already set
				// m_LogFile. Assigning null leaves logging off.
				set
				{
					if (m_LogFile == value)
					{
						return;
					}

					if (m_LogStream != null)
					{
						CloseLogStream();
					}

					Trace.Assert(m_TempStream == null, Resources.ASSERT_TEMP_STREAM_MUST_BE_NULL);

					Check(value, !m_bAppend);
					CreateDefaultHeader();

					if (m_LogFile == null)
					{
						m_OriginalLogFile = null;
					}
					else
					{
						m_OriginalLogFile = new CIO.CFile(m_LogFile.FullPath);
					}

					ms_iTruncatesCount = 0;
				}
			}

			public bool Append
			{
				get { return m_bAppend; }

				set
				{
					if (m_bAppend == value)
					{
						return;
					}

					m_bAppend = value;
				}
			}

			public bool ResetHeader
			{
				get { return m_bResetHeader; }

				set
				{
					if (m_bResetHeader == value)
					{
						return;
					}

					m_bResetHeader = value;
				}
			}

			public E_Detail Detalization
			{
				get { return m_Detalization; }

				set
				{
					if (m_Detalization == value)
					{
						return;
					}

					m_Detalization = value;
				}
			}

			public int LogFileSizeLimit
			{
				get { return m_iLogFileSizeLimit; }

				set
				{
					// Values outside 8 to 1048576 KB are ignored without error. For a limit of 8,
					// the kept part is 8 * 30 / 100 = 2 KB.
					if ((value >= MIN_LOG_FILE_SIZE) && (value <= MAX_LOG_FILE_SIZE))
					{
						m_iLogFileSizeLimit = value;
						m_iRemainSize = m_iLogFileSizeLimit * DEFAULT_OVERSIZE_DROP_PERCENT / 100;
					}
				}
			}

			public bool CreateNewIfBlocked
			{
				get { return m_bCreateNewIfBlocked; }

				set
				{
					if (m_bCreateNewIfBlocked == value)
					{
						return;
					}

					m_bCreateNewIfBlocked = value;
				}
			}

			public bool LockFile
			{
				get { return m_bLockFile; }

				set
				{
					if (m_bLockFile == value)
					{
						return;
					}

					m_bLockFile = value;

					if (!value)
					{
						Trace.Fail(Resources.ASSERT_UNSUPPORTED_PROPERTY);
					}
				}
			}

			public int TruncatesCount
			{
				get { return ms_iTruncatesCount; }
			}
		#endregion
		#region Public Log Functions
			public void Write(string sText)
			{
				CLogMessages Messages = GetLogMessages(sText, E_MessageType.Info);
				WriteLogMessages(Messages);
			}

			public void WriteDetailed(string sText)
			{
				if (m_Detalization == E_Detail.Normal)
				{
					return;
				}

				CLogMessages Messages = GetLogMessages(sText, E_MessageType.Info);
				WriteLogMessages(Messages);
			}

			public void WriteDebug(string sText)
			{
				if (m_Detalization != E_Detail.Debug)
				{
					return;
				}

				CLogMessages Messages = GetLogMessages(sText, E_MessageType.Info);
				WriteLogMessages(Messages);
			}

			public void WriteError(Exception ex)
			{
				if (ex is CWarning)
				{
					WriteWarning((CWarning)ex);
				}

				CLogMessages Messages = GetLogMessages(ex);
				WriteLogMessages(Messages);
			}

			public void WriteWarning(CWarning Warning)
			{
				CLogMessages Messages = GetLogMessages(Warning);
				WriteLogMessages(Messages);
			}

			public void WriteHeader()
			{
				WriteHeader(m_LogFile);
			}

			/// <summary>
			/// Writes the lines now and also keeps them in m_Header, so they reappear after each
			/// truncation.
			/// </summary>
			public void AddHeader(string sText)
			{
				CLogMessages Messages = GetLogMessages(sText, E_MessageType.Header);
				WriteLogMessages(Messages);
				m_Header.Add(Messages);
			}

			public void WriteSeparator(E_Detail Detalization)
			{
				WriteSeparator(E_SeparatorType.Slashes, Detalization);
			}

			public void WriteSeparator()
			{
				WriteSeparator(E_SeparatorType.Slashes, E_Detail.Debug);
			}

			/// <summary>
			/// Unlike the two-argument overload, this writes the separator whatever the detail
			/// level is.
			/// </summary>
			public void WriteSeparator(E_SeparatorType Type)
			{
				CLogMessages Messages = new CLogMessages();
				Messages.Add(GetSeparator(Type));
				WriteLogMessages(Messages);
			}

			/// <summary>
			/// Debug separators need the Debug level, and Detailed separators are dropped only at
			/// Normal. Normal separators always pass.
			/// </summary>
			public void WriteSeparator(E_SeparatorType Type, E_Detail Detalization)
			{
				if ((Detalization == E_Detail.Debug) && (m_Detalization != E_Detail.Debug))
				{
					return;
				}

				if ((Detalization == E_Detail.Detailed) && (m_Detalization == E_Detail.Normal))
				{
					return;
				}

				CLogMessages Messages = new CLogMessages();
				Messages.Add(GetSeparator(Type));
				WriteLogMessages(Messages);
			}

			public void Close()
			{
				CLogMessages Messages = new CLogMessages();
				// The "Shutdown." line is written before the stream is closed, so it is the last
				// line in the file.
				Messages.Add(new CLogMessage(E_MessageType.Info, E_Detail.Normal, "Shutdown."));
				WriteLogMessages(Messages);

				if (m_bLockFile)
				{
					if (m_LogFile != null)
					{
						CloseLogStream();
					}

					Trace.Assert(m_TempStream == null, Resources.ASSERT_TEMP_STREAM_MUST_BE_NULL);
				}
				else
				{
					Trace.Fail(Resources.ASSERT_UNSUPPORTED_PROPERTY);
				}
			}
		#endregion

		#region Private Members
			private CIO.CFile TempLogFile
			{
				// Builds a new CFile on every read. The path is the log path with "_tmp" appended.
				get { return new CIO.CFile(m_LogFile.FullPath + "_tmp"); }
			}

			/// <summary>
			/// m_LogFile is set before the open so that OpenLogStream can use it. If every retry
			/// fails, the CWarning leaves this method with m_LogFile set and no stream open.
			/// bCreateNew makes File.CreateText empty any existing file.
			/// </summary>
			private void Check(CIO.CFile FileName, bool bCreateNew)
			{
				CLogMessages Messages = new CLogMessages();
				Messages.Add(GetSeparator(E_SeparatorType.Asterisks));

				if (bCreateNew)
				{
					Messages.Add(new CLogMessage(E_MessageType.Header, m_Detalization, "Logging started."));
				}
				else
				{
					Messages.Add(new CLogMessage(E_MessageType.Header, m_Detalization, "Logging appended."));
				}

				Messages.Add(GetSeparator(E_SeparatorType.Asterisks));
				m_LogFile = FileName;

				if (FileName != null)
				{
					OpenLogStream(bCreateNew);
					WriteLogMessages(Messages, FileName, bCreateNew);
				}
			}

			/// <summary>
			/// During truncation FileName is TempLogFile, so the header and the "Skipped..." marker
			/// go to the temp stream.
			/// </summary>
			private void WriteHeader(CIO.CFile FileName)
			{
				CLogMessages Messages = new CLogMessages();
				Messages.Add(GetSeparator(E_SeparatorType.Asterisks));
				Messages.Add(m_Header);
				Messages.Add(GetSeparator(E_SeparatorType.Asterisks));

				if (m_bTruncating)
				{
					Messages.Add(new CLogMessage(E_MessageType.Header, m_Detalization, "Skipped..."));
					Messages.Add(GetSeparator(E_SeparatorType.Asterisks));
				}

				WriteLogMessages(Messages, FileName);
			}

			/// <summary>
			/// Each field becomes its own group of lines, because the string overload splits a
			/// multi-line stack trace into one message per line.
			/// </summary>
			private CLogMessages GetLogMessages(CWarning exWarn)
			{
				CLogMessages Messages = new CLogMessages();
				Messages.Add(GetSeparator(E_SeparatorType.Exclamations));
				Messages.Add(GetLogMessages("ID: " + exWarn.MessageID, E_MessageType.Warning));
				Messages.Add(GetLogMessages("MESSAGE: " + exWarn.Message, E_MessageType.Warning));
				Messages.Add(GetLogMessages("STACK: " + exWarn.StackTrace, E_MessageType.Warning));
				Messages.Add(GetLogMessages("SOURCE: " + exWarn.Source, E_MessageType.Warning));
				Messages.Add(GetLogMessages("TARGET: " + exWarn.TargetSite, E_MessageType.Warning));
				Messages.Add(GetLogMessages("TYPE: " + exWarn.GetType().ToString(), E_MessageType.Warning));
				Messages.Add(GetSeparator(E_SeparatorType.Exclamations));
				return Messages;
			}

			private CLogMessages GetLogMessages(Exception ex)
			{
				CLogMessages Messages = new CLogMessages();
				Messages.Add(GetSeparator(E_SeparatorType.Exclamations));
				Messages.Add(GetLogMessages("MESSAGE: " + ex.Message, E_MessageType.Error));
				Messages.Add(GetLogMessages("STACK: " + ex.StackTrace, E_MessageType.Error));
				Messages.Add(GetLogMessages("SOURCE: " + ex.Source, E_MessageType.Error));
				Messages.Add(GetLogMessages("TARGET: " + ex.TargetSite, E_MessageType.Error));
				Messages.Add(GetLogMessages("TYPE: " + ex.GetType().ToString(), E_MessageType.Error));
				Messages.Add(GetSeparator(E_SeparatorType.Exclamations));
				return Messages;
			}

			/// <summary>
			/// A null sText throws from Split. Blank lines are dropped, and each remaining line
			/// becomes a separately timestamped message.
			/// </summary>
			private CLogMessages GetLogMessages(string sText, E_MessageType MsgType)
			{
				string[] Lines = SplitMultiLine(sText);

				CLogMessages Messages = new CLogMessages();

				for (int iNum = 0; iNum < Lines.Length; iNum++)
				{
					if (!string.IsNullOrEmpty(Lines[iNum]))
					{
						CLogMessage Message = new CLogMessage(MsgType, m_Detalization, Lines[iNum]);
						Messages.Add(Message);
					}
				}

				return Messages;
			}

			private string[] SplitMultiLine(string sText)
			{
				string[] sSplitter = new string[] { "\n", "\r\n" };
				// RemoveEmptyEntries drops blank lines, so "a\r\n\r\nb" gives just "a" and "b".
				return sText.Split(sSplitter, StringSplitOptions.RemoveEmptyEntries);
			}

			private CLogMessage GetSeparator(E_SeparatorType Type)
			{
				// Slashes is drawn with '-' characters. Each separator is SEPARATOR_LENGTH (60)
				// copies of one symbol.
				CLogMessage Message = new CLogMessage(E_MessageType.Separator, m_Detalization);

				switch (Type)
				{
					case E_SeparatorType.Asterisks:
						Message.Message = new string('*', SEPARATOR_LENGTH);
						break;
					case E_SeparatorType.Exclamations:
						Message.Message = new string('!', SEPARATOR_LENGTH);
						break;
					case E_SeparatorType.Sharps:
						Message.Message = new string('#', SEPARATOR_LENGTH);
						break;
					case E_SeparatorType.Slashes:
						Message.Message = new string('-', SEPARATOR_LENGTH);
						break;
					default:
						Trace.Fail(Resources.ASSERT_UNKNOWN_SEPARATOR);
						break;
				}

				return Message;
			}

			private void WriteLogMessages(CLogMessages Messages)
			{
				WriteLogMessages(Messages, m_LogFile, false);
			}

			private void WriteLogMessages(CLogMessages Messages, CIO.CFile FileName)
			{
				WriteLogMessages(Messages, FileName, false);
			}

			/// <summary>
			/// Every write is serialized on this instance. A null file means logging is off or was
			/// stopped after a failure, and then nothing is written; nor is anything written to the
			/// log file after Close has closed its stream.
			/// </summary>
			private void WriteLogMessages(CLogMessages Messages, CIO.CFile FileName, bool bCreateNew)
			{
				lock (this)
				{
					if ((FileName == null) || ((FileName == m_LogFile) && (m_LogStream == null)))
					{
						return;
					}

					StreamWriter Writer;
					
					try
					{
						if (m_bLockFile)
						{
							// GetStream returns m_LogStream for the log file and the temp stream
							// for any other file. It does not use bCreateNew.
							Writer = GetStream(FileName, bCreateNew);

							for (int iNum = 0; iNum < Messages.Count; iNum++)
							{
								Writer.WriteLine(Messages[iNum].FormattedMessage);
							}
						}
						else
						{
							Trace.Fail(Resources.ASSERT_UNSUPPORTED_PROPERTY);
						}
					}
					catch (Exception ex)
					{
						// A failed write clears m_LogFile through StopLogging, so later writes to
						// the log return at the null check.
						StopLogging(ex);
						return;
					}

					// New file
					if (m_bTruncating)
					{
						return;
					}

					// Check file size
					if ((FileName.FileLength / 1024) > m_iLogFileSizeLimit)
					{
						TruncateLog();
					}
				}

				// Release memory if need it
				if (m_bCollectGarbage)
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
					m_bCollectGarbage = false;
				}
			}

			private void TruncateLog()
			{
				// Set before anything is written, so the header write below neither triggers a
				// size check nor omits the "Skipped..." marker.
				m_bTruncating = true;

				try
				{
					// Writes a new header in the temporary file
					OpenTempStream();
					WriteHeader(TempLogFile);

					if (m_bLockFile)
					{
						// Both writers are closed so the files can be reopened as raw FileStreams
						// and replaced.
						CloseTempStream();
						CloseLogStream();
					}
					else
					{
						Trace.Fail(Resources.ASSERT_UNSUPPORTED_PROPERTY);
					}

					// Appends the old log file within the temporary file
					using (FileStream LogFile = GetFileStream(m_LogFile, FileMode.Open, FileAccess.Read))
					{
						// The copy starts so that about m_iRemainSize KB minus the header's
						// character count is kept. For example, a 300,000-byte file with 76 KB
						// kept and a 400-character header starts at 300000 - 77824 + 400 = 222576.
						// If the result is zero or less, nothing is copied and the new file holds
						// only the header.
						long lPosition = LogFile.Length - m_iRemainSize * 1024 + m_Header.MessagesLenght;

						if (lPosition > 0)
						{
							LogFile.Seek(lPosition, SeekOrigin.Begin);

							// Skips the rest of the partial line, so the copied part starts at a
							// line start. If no newline follows, the loop stops at the end of
							// the file.
							int iSkip = LogFile.ReadByte();
							while ((iSkip != '\n') && (iSkip != -1))
							{ iSkip = LogFile.ReadByte(); }

							// Copies byte by byte from the first full line up to the end of the
							// file.
							int iVal = LogFile.ReadByte();

							using (FileStream FinalLogGile = GetFileStream(TempLogFile, FileMode.Append, FileAccess.Write))
							{
								while (iVal != -1)
								{
									FinalLogGile.WriteByte((byte)iVal);
									iVal = LogFile.ReadByte();
								}

								FinalLogGile.Close();
							}

							LogFile.Close();
						}
					}

					// Replaces the old log file by the temporary one
					File.Replace(TempLogFile.FullPath, m_LogFile.FullPath, null);
					m_bCollectGarbage = true;

					// Reopens in append mode, so later lines follow the copied tail.
					OpenLogStream(false);
				}
				catch (Exception ex)
				{
					// Any failure here, including one after the log stream was closed, turns
					// logging off.
					StopLogging(ex);
				}
				finally
				{
					m_bTruncating = false;
					// Runs whether or not the truncation succeeded, so the count also includes
					// failed attempts.
					ms_iTruncatesCount++;
				}
			}

			/// <summary>
			/// Returns the first stream that opens. After LOCK_TRIES failures it throws a CWarning
			/// naming the file.
			/// </summary>
			private FileStream GetFileStream(CIO.CFile FileName, FileMode Mode, FileAccess Access)
			{
				FileStream File = null;
				bool bSuccess = false;

				for (int iNum = 0; iNum < LOCK_TRIES; iNum++)
				{
					try
					{
						File = System.IO.File.Open(FileName.FullPath, Mode, Access);
						bSuccess = true;
					}
					catch
					{
						Thread.Sleep(LOCK_WAIT);
					}

					if (bSuccess)
					{
						return File;
					}
				}

				throw new CWarning(Resources.ERR_CANNOT_GET_ACCESS_TO_FILE, FileName.FullPath);
			}

			private StreamWriter GetStream(CIO.CFile FileName, bool bCreateNew)
			{
				if (FileName == m_LogFile)
				{
					Trace.Assert(m_LogStream != null, Resources.ASSERT_LOG_STREAM_MUST_BE_INITIALIZED);
					return m_LogStream;
				}
				else
				{
					Trace.Assert(m_TempStream != null, Resources.ASSERT_TEMP_STREAM_MUST_BE_INITIALIZED);
					return m_TempStream;
				}
			}

			private void OpenLogStream(bool bCreateNew)
			{
				Trace.Assert(m_LogStream == null, Resources.ASSERT_LOG_STREAM_MUST_BE_NULL);
				Trace.Assert(m_LogFile != null, Resources.ASSERT_OBJECT_WAS_NOT_INITIALIZED);

				bool bSuccess = false;

				for (int iNum = 0; iNum < LOCK_TRIES; iNum++)
				{
					try
					{
						// CreateText empties or creates the file, and AppendText keeps the
						// existing content. AutoFlush sends each WriteLine to the file at once.
						m_LogStream = bCreateNew ? File.CreateText(m_LogFile.FullPath) : File.AppendText(m_LogFile.FullPath);
						m_LogStream.AutoFlush = true;
						bSuccess = true;
					}
					catch
					{
						Thread.Sleep(LOCK_WAIT);
					}

					if (bSuccess)
					{
						return;
					}
				}

				throw new CWarning(Resources.ERR_CANNOT_GET_ACCESS_TO_LOG_FILE, m_LogFile.FullPath);
			}

			private void OpenTempStream()
			{
				Trace.Assert(m_TempStream == null, Resources.ASSERT_TEMP_STREAM_MUST_BE_NULL);

				bool bSuccess = false;

				for (int iNum = 0; iNum < LOCK_TRIES; iNum++)
				{
					try
					{
						// CreateText overwrites any temp file left from an earlier run.
						m_TempStream = File.CreateText(TempLogFile.FullPath);
						m_LogStream.AutoFlush = true;
						bSuccess = true;
					}
					catch
					{
						Thread.Sleep(LOCK_WAIT);
					}

					if (bSuccess)
					{
						return;
					}
				}

				throw new CWarning(Resources.ERR_CANNOT_GET_ACCESS_TO_TEMP_FILE, TempLogFile.FullPath);
			}

			private void CloseLogStream()
			{
				Trace.Assert(m_LogStream != null, Resources.ASSERT_LOG_STREAM_MUST_BE_INITIALIZED);
				Trace.Assert(m_LogFile != null, Resources.ASSERT_OBJECT_WAS_NOT_INITIALIZED);

				m_LogStream.Close();
				m_LogStream = null;
			}

			private void CloseTempStream()
			{
				Trace.Assert(m_TempStream != null, Resources.ASSERT_TEMP_STREAM_MUST_BE_INITIALIZED);

				m_TempStream.Close();
				m_TempStream = null;
			}

			private bool CheckWriteAllowed(CIO.CFile FileName)
			{
				if (FileName == null)
				{
					return true;
				}

				if (!m_bLockFile)
				{
					Trace.Fail(Resources.ASSERT_UNSUPPORTED_PROPERTY);
				}

				return true;
			}

			private void ShowErrorMessage(Exception ex)
			{
				MessageBox.Show(ex.Message, CApplication.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
			}

			/// <summary>
			/// Writes to the Windows event log under the product name, then clears m_LogFile so
			/// later writes stop. It finally shows the error in a ServiceNotification message box,
			/// which can appear even without an interactive desktop.
			/// </summary>
			private void StopLogging(Exception ex)
			{
				WriteToEventLog("Cannot write to log file.\n" + ex.Message + "\nStack: " + ex.StackTrace, EventLogEntryType.Error);
				m_LogFile = null;

				ShowErrorMessage(ex);
			}

			private void WriteToEventLog(string sMessage, EventLogEntryType EventType)
			{
				// Event log errors are swallowed, so reporting a logging failure cannot throw from
				// here.
				try
				{
					EventLog.WriteEntry(Application.ProductName, sMessage, EventType);
				}
				catch
				{ }
			}

			private void CreateDefaultHeader()
			{
				if (m_LogFile == null)
				{
					return;
				}

				// When ResetHeader is false, the header is kept and only element 5 is updated, the
				// "Log file name" line that the full build adds sixth. This path expects an
				// earlier full build of at least six messages.
				if (!m_bResetHeader)
				{
					m_Header[5].Message = "Log file name: " + m_LogFile.FullPath;
					return;
				}

				// Common
				m_Header.Clear();
				m_Header.Add(new CLogMessage(E_MessageType.Header, E_Detail.Normal, "Application Version: " + CApplication.Version));
				m_Header.Add(new CLogMessage(E_MessageType.Header, E_Detail.Normal, "DRARATOR Common Version: " + FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion));
				m_Header.Add(new CLogMessage(E_MessageType.Header, E_Detail.Normal, "User Name: " + SystemInformation.UserName));
				m_Header.Add(new CLogMessage(E_MessageType.Header, E_Detail.Normal, "Operating System: " + Environment.OSVersion.ToString()));
				m_Header.Add(new CLogMessage(E_MessageType.Header, E_Detail.Normal, "CLR version: " + Environment.Version.ToString()));
				m_Header.Add(new CLogMessage(E_MessageType.Header, E_Detail.Normal, "Log file name: " + m_LogFile.FullPath));
			}
		#endregion
	}
}
