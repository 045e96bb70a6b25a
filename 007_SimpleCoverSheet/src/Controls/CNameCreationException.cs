using System;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// This class is used to handle exceptions thrown if the name cannot be made from the identities.
	/// </summary>
	public class CNameCreationException : ApplicationException
	{
		/// <summary>
		/// This constructor is used to initializes the exception class.
		/// </summary>
		/// <param name="message">This is the message that will be returned from the Message property of the
		/// exception</param>
		public CNameCreationException(string message) : base(message)
		{
		}
	}
}
