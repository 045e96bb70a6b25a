namespace LanleTor
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Is helper class for various string operations.
    /// </summary>
    public abstract class CString
    {
        /// <summary>
        /// Creates string from ANSI unmanaged pointer. 
        /// </summary>
        /// <param name="StringPointer">A pointer to a zero-terminated ANSI string.</param>
        /// <returns>Returns copy of the unmanaged string.</returns>
        public static string GetAnsiStringFromPtr(IntPtr StringPointer)
        {
            // Returns null for IntPtr.Zero. Otherwise it copies bytes up to the first zero byte,
            // converting from the system ANSI code page.
            return Marshal.PtrToStringAnsi(StringPointer);
        }

        /// <summary>
        /// Creates string from unicode unmanaged pointer. 
        /// </summary>
        /// <param name="StringPointer">A pointer to a zero-terminated unicode string.</param>
        /// <returns>Returns copy of the unmanaged string.</returns>
        public static string GetUnicodeStringFromPtr(IntPtr StringPointer)
        {
            // Returns null for IntPtr.Zero. Otherwise it copies UTF-16 characters up to the first
            // zero character.
            return Marshal.PtrToStringUni(StringPointer);
        }

        /// <summary>
        /// Creates and empty array of strings.
        /// </summary>
        /// <returns>Returns a zero-width array of string objects.</returns>
        public static Array CreateStringArray()
        {
            // Gives a zero-length array, never null.
            return (CreateStringArray(0));
        }

        /// <summary>
        /// Creates an array of strings with defined size.
        /// </summary>
        /// <param name="iLenght">Size of the array.</param>
        /// <returns>An array of strings with defined size.</returns>
        public static Array CreateStringArray(Int32 iLenght)
        {
            Array StringArray;
            Type ArrayType;

            ArrayType = typeof(string);
            // A negative length throws ArgumentOutOfRangeException. The result is typed as Array;
            // cast it to string[] for typed access.
            StringArray = Array.CreateInstance(ArrayType, iLenght);

            return (StringArray);
        }

        /// <summary>
        /// Replace symbols prohibited in the Windows file system (?:\/*"&lt;>|). 
        /// </summary>
        /// <param name="sSourceString">The original string.</param>
        /// <param name="sReplaceSymbol">Specifies what symbol is to be used to replace prohibitet one.</param>
        /// <returns>Returns corrected string.</returns>
        public static string ReplaceProhibitedSymbols(string sSourceString, string sReplaceSymbol)
        {
            return (ReplaceProhibitedSymbols(sSourceString, sReplaceSymbol, false));
        }

        /// <summary>
        /// Replace symbols prohibited in the Windows file system (?:\/*"&lt;>|). 
        /// </summary>
        /// <param name="sSourceString">The original string.</param>
        /// <param name="sReplaceSymbol">Specifies what symbol is to be used to replace prohibitet one.</param>
        /// <param name="bAllowBackSlashes">If True backslashes will not be replaced.</param>
        /// <returns>Returns corrected string.</returns>
        public static string ReplaceProhibitedSymbols(string sSourceString, string sReplaceSymbol, bool bAllowBackSlashes)
        {
            // A null source yields an empty builder, so null input returns an empty string.
            // Replacements are literal, not patterns, and a null or empty sReplaceSymbol deletes
            // the characters. Example: ("a:b?c", "_") gives "a_b_c".
            StringBuilder TargetString = new StringBuilder(sSourceString);

            TargetString.Replace("*", sReplaceSymbol);
            TargetString.Replace("?", sReplaceSymbol);

            // Keeping backslashes lets a whole path be cleaned, but the drive colon is still
            // replaced: @"C:\x*y" with "_" and true gives @"C_\x_y".
            if (!bAllowBackSlashes)
            {
                TargetString.Replace(@"\", sReplaceSymbol);
            }

            TargetString.Replace("/", sReplaceSymbol);
            TargetString.Replace(":", sReplaceSymbol);
            TargetString.Replace("|", sReplaceSymbol);
            TargetString.Replace("\"", sReplaceSymbol);
            TargetString.Replace(">", sReplaceSymbol);
            TargetString.Replace("<", sReplaceSymbol);

            return (TargetString.ToString());
        }

        /// <summary>
        /// Indicates whether sSourceString matches the sMatchMask.
        /// </summary>
        /// <param name="sSourceString">The string to search for a match.</param>
        /// <param name="sMatchMask">The regular expression pattern to match.</param>
        /// <returns>Returns true if the Regex finds a match; otherwise, false.</returns>
        /// <exception cref="CWarning">Throws when invalid regular expression is found.</exception>
        public static bool MatchRegularExpression(string sSourceString, string sMatchMask)
        {
            try
            {
                // Matches anywhere in the string unless the pattern is anchored. A bad pattern and
                // a null argument both surface as CWarning.
                return Regex.IsMatch(sSourceString, sMatchMask);
            }
            catch (Exception ex)
            {
                throw new CWarning(LanleTor.Properties.Resources.ERR_STR_INVALID_REGEX, ex.Message);
            }
        }
    }
}
