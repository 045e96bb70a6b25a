/*
 * Static string helpers for text that comes from OCR and form fields: they clean up and validate
 * dates, amounts and codes, pull text from between markers, build and scrub database connection
 * strings, and convert between strings, streams, tables and XML. Date repair runs as a chain.
 * FixDate tries a series of rewrites, and after each one calls TryDate. TryDate tries its own
 * candidate forms and accepts the first one that CheckDate passes. Many helpers share three
 * building blocks: the static separatorChars list, the case-insensitive static Replace, and the
 * "%n%" character-code notation read by ReplaceAscii. Most methods catch their own exceptions and
 * return the input, an empty string or a default instead of throwing.
 */
namespace Simple.FileFunctions
{

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

public static partial class Strings
{
    public static string UppercaseLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    public static string LowercaseLetters = "abcdefghijklmnopqrstuvwxyz";
    /// <summary>
    /// Used by RemoveNumbers, which wraps it in square brackets as a regex character class, so its
    /// order does not matter.
    /// </summary>
    public static string Numbers = "1234567890";
    public static string DateSymbols = "-/ .";
    public static string SimplePunctuation = ".,- !?";
    public static string AllPunctuation = ".,-/ ;:()$%#&!?='\"";
    public static string[] allowedCurrencyValues = new[] { "USD", "EUR", "CHF", "CZK", "GBP", "PLN", "RUB", "HUF", "CAD", "AUD", "NZD", "SGD", "MXN", "BRL", "CND", "MYR" };
    /// <summary>
    /// Characters treated as date separators by ReplaceSeparators, AllSeparators and
    /// NormalizeSeparators; letters and digits that look like strokes ("I", "1", "l", "j", "i") are
    /// listed because they can stand where a slash or dash was printed.
    /// </summary>
    public static List<string> separatorChars = new List<string>() { "I", "1", "l", "j", "i", "|", "-", ":", ";", "/", @"\", "!", "(", ")", "[", "]", "{", "}", "=", "_", "+", "*", "~", "`", "\'", " " };
    /// <summary>
    /// Subset of separatorChars that NormalizeSeparators turns into dashes only in aggressive mode;
    /// " " and "1" are excluded there in both modes.
    /// </summary>
    public static List<string> aggrressiveSeps = new List<string>() { "1", "i", "l", "I", " " };


    /// <summary>
    /// Formats the local time of day with the default TimeSpan format, hours:minutes:seconds plus
    /// seven fractional digits when the fraction is not zero.
    /// </summary>
    public static string TimeMS()
    {
        return string.Format("{0}", DateTime.Now.TimeOfDay);
    }


    /// <summary>
    /// Prefixes TimeMS with the current culture's short date; DateTime.Now is read separately for
    /// the date and for the time.
    /// </summary>
    public static string DateTimeMS()
    {
        return string.Format("{0} {1}",DateTime.Now.Date.ToShortDateString(), TimeMS());
    }


    /// <summary>
    /// Collects the text enclosed by pairs of delimiters, so "#a##b#" with "#" gives "a" and "b".
    /// Each closing delimiter is searched for starting one character after the keyword start. The
    /// next opening delimiter is searched for starting one character after the previous closing
    /// one. The loop ends when IndexOf returns -1, which turns fromIndex into 0 when the delimiter
    /// is one character long. If an index runs past the end, the exception is swallowed and the
    /// keywords found so far are returned.
    /// </summary>
    public static List<string> GetFixedKeywords(string value, string delimiter)
    {
        var result = new List<string>();

        try
        {
            // CountChar counts removed characters, so with a multi-character delimiter one
            // occurrence can already meet this threshold.
            if (CountChar(value, delimiter) >= 2)
            {
                int fromIndex = value.IndexOf(delimiter) + delimiter.Length;
                int endIndex = value.IndexOf(delimiter, fromIndex + 1);
                while (fromIndex > 0 && endIndex > 0)
                {
                    result.Add(value.Substring(fromIndex, endIndex - fromIndex));
                    fromIndex = value.IndexOf(delimiter, endIndex + 1) + delimiter.Length;
                    endIndex = value.IndexOf(delimiter, fromIndex + 1);
                }
            }
        }
        catch { }

        return result;
    }


    /// <summary>
    /// Builds an ODBC/OLE DB style connection string from a file path, a DSN name or an already
    /// complete string, and appends credentials when a password is given. If anything throws, the
    /// original strSource is returned unchanged. Example: source "Sales", user "u", password "p",
    /// not a full path after folder replacement → "DSN=Sales;UID=u;PWD=p".
    /// </summary>
    public static string GetConnectionString(string strSource, string strUser, string strPW, string ConfigFile = "")
    {
        var tmpSource = strSource;
        try
        {
            strSource = Folders.ReplaceDefaultSpecialFolders(strSource, ConfigFile);
            string connStr;
            // A full path selects a provider prefix from the file type; any other full path is
            // treated as a file DSN.
            if (Files.IsFullPath(strSource))
            {
                if (FileTypes.IsInType(strSource, "accdb"))
                    connStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=";
                else if (FileTypes.IsInType(strSource, "mdb"))
                    connStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
                else
                    connStr = "FileDSN=";
            }
            else if (strSource.ToLower().Contains("provider") || strSource.ToLower().Contains("driver"))
                connStr = "";
            else
                connStr = "DSN=";
            connStr += strSource;
            // Credentials are added only when a password is given and the source does not already
            // contain ";uid" or ";user id", so existing credentials are never duplicated.
            if (!string.IsNullOrEmpty(strPW) && !strSource.ToLower().Contains(";uid") && !strSource.ToLower().Contains(";user id"))
            {
                // A source that mentions both ".mdw" and ".mdb" gets user and password, other
                // .mdb/accdb sources get only a database password, and everything else gets
                // UID/PWD.
                if (strSource.ToLower().Contains(".mdw") && strSource.ToLower().Contains(".mdb"))
                    connStr += ";User ID=" + strUser + ";Password=" + strPW;
                else if (strSource.ToLower().Contains(".mdb") || strSource.ToLower().Contains("accdb"))
                    connStr += ";Jet OLEDB:Database Password=" + strPW;
                else
                {
                    if (!connStr.EndsWith(";"))
                        connStr += ";";
                    connStr += "UID=" + strUser + ";PWD=" + strPW;
                }
            }
            tmpSource = connStr;
        }
        catch
        {
        }

        return tmpSource;
    }


    /// <summary>
    /// Turns "%CHECKa,b,...%" groups in a template into two-digit codes: for each group, the
    /// 1-based field number whose value is "1" when exactly one is set, "00" when none is set, and
    /// "-1" when several are. Example: "%CHECK1,2,3%" with values {"0","1","0"} → "02". Only the
    /// codes are returned; the template text around them is dropped.
    /// </summary>
    public static string GetFixedCheck(string template, string[] fieldValues)
    {
        try
        {
            if (!template.ToUpper().Contains("%CHECK"))
                return template;
            int last = 0;
            StringBuilder val = new StringBuilder();
            // Uppercasing makes the case-insensitive extraction below see a uniform template.
            template = template.ToUpper();
            // The ref overload of StringBetween removes each group from the template as it reads
            // it, which is what ends this loop.
            while (template.Contains("%CHECK"))
            {
                foreach (var n in StringBetween(ref template, "%CHECK", "%", 0, true).Split(','))
                {
                    if (fieldValues[CInt(n) - 1] == "1")
                    {
                        // The first checked field records its number; any further checked field in
                        // the same group sets -1.
                        last = last == 0 ? CInt(n) : -1;
                    }
                }
                val.Append(L0Pad(last.ToString(), 2));
                last = 0;
            }
            return val.ToString();
        }
        catch
        {
            // Any failure, such as a field number outside fieldValues or a group with no closing
            // percent sign, makes the result "0".
            return "0";
        }
    }


    /// <summary>
    /// Matches a file-name style wildcard pattern against the whole of values: '*' matches any run
    /// of characters and '?' matches zero or one character. Matching is case-sensitive.
    /// </summary>
    public static bool StrLike(string values, string pattern)
    {
        // Appending a dot to names without one lets patterns such as "*.*" match names that have
        // no extension; "readme" becomes "readme." and matches.
        if (!values.Contains("."))
            values += ".";
        pattern = Regex.Escape(pattern);
        pattern = pattern.Replace(@"\*", ".*");
        pattern = pattern.Replace(@"\?", ".?");
        pattern = "^" + pattern + @"\z";
        bool result = Regex.Match(values, pattern).Success;
        return result;
    }


    /// <summary>
    /// Counts character mismatches between an OCR word and a dictionary word, starting from the
    /// length difference when sTest is shorter. Example: "CAT" against "CART" starts at 1, compares
    /// "CAT" with "CAR", finds one mismatch, and returns 2. Extra trailing characters in a longer
    /// sTest are not counted.
    /// </summary>
    public static int MatchString(string sTest, string sMatch, double sngMaxOCRDictErr)
    {
        string sChar;
        int MatchString = 0;

        try
        {
            if (sTest != sMatch)
            {
                int i;
                string smatchtest;
                if (sTest.Length < sMatch.Length)
                {
                    MatchString = sMatch.Length - sTest.Length;
                    smatchtest = sMatch.Substring(0, sTest.Length);
                }
                else
                    smatchtest = sMatch;
                // Comparison stops early once the count exceeds sMatch.Length × sngMaxOCRDictErr,
                // so the result is only exact up to that limit.
                for (i = 0; i < smatchtest.Length && MatchString <= sMatch.Length * sngMaxOCRDictErr; i++)
                {
                    string uchar = sTest.Substring(i, 1);
                    sChar = smatchtest.Substring(i, 1);
                    if (!MatchChar(uchar, sChar))
                        MatchString += 1;
                }
            }
        }
        catch
        {
        }

        return MatchString;
    }


    /// <summary>
    /// Extension on the pattern, not the text; matching ignores case. The result depends on the
    /// flags. With no separator it is the first match, or the last match when Reverse is set. With
    /// a separator it is every match joined in order, or in reverse order when Reverse is set.
    /// Example: "\d+" on "a1b22c333" with Reverse and "," gives "333,22,1". An invalid pattern
    /// returns an empty string.
    /// </summary>
    public static string MatchRegEx(this string Expression, string TextToSearch, bool Reverse = false, string ResultsSeparator = "")
    {
        try
        {
            Regex rx = new Regex(Expression, RegexOptions.IgnoreCase);
            // The Unicode minus sign is turned into an ASCII hyphen so patterns written with '-'
            // still match it.
            TextToSearch = TextToSearch.Replace('−', '-');
            var m = rx.Match(TextToSearch);
            var results = m.ToString();
            if (Reverse)
            {
                // Iteration stops at the first empty match, because an empty match string is
                // indistinguishable from no match.
                while (!string.IsNullOrEmpty(m.ToString()))
                {
                    m = m.NextMatch();
                    if (!string.IsNullOrEmpty(m.ToString()))
                    {
                        if (!string.IsNullOrEmpty(ResultsSeparator))
                            results = m.ToString() + ResultsSeparator + results;
                        else
                            results = m.ToString();
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(ResultsSeparator))
                {
                    while (!string.IsNullOrEmpty(m.ToString()))
                    {
                        m = m.NextMatch();
                        if (!string.IsNullOrEmpty(m.ToString()))
                            results += ResultsSeparator + m.ToString();
                    }
                }
            }
            m = null;
            return results;
        }
        catch
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// Returns the first case-sensitive match, or an empty string when there is none; an invalid
    /// pattern throws.
    /// </summary>
    public static string FindRegEx(string text, string reg)
    {
        Regex rx = new Regex(reg);
        return rx.Match(text).ToString();
    }


    /// <summary>
    /// Counts removed characters, which equals the number of occurrences only for a
    /// single-character argument; CountChar("a--b--", "--") is 4.
    /// </summary>
    public static int CountChar(this string text, string chartocount)
    {
        string countstring = text.Replace(chartocount, "");
        return text.Length - countstring.Length;
    }


    /// <summary>
    /// validChars is a regex whose matches are deleted, and the characters that remain are counted.
    /// s is returned when at least minValid remain, otherwise an empty string. With OneLine, each
    /// line is counted separately and any single line that reaches the threshold is enough;
    /// otherwise the whole text counts as one.
    /// </summary>
    public static string CheckMinValidChars(string s, string validChars, int minValid, bool OneLine = false)
    {
        if (minValid <= 0)
            return s;
        var valid = new Regex(validChars);
        var lines = s.Split('\n');
        if (!OneLine)
            lines = new[] { s };
        foreach (var line in lines)
        {
            if (valid.Replace(line, "").Length >= minValid)
                return s;
        }
        return string.Empty;
    }


    /// <summary>
    /// Case-insensitive comparison that returns false instead of throwing for null input.
    /// </summary>
    public static bool MatchChar(string char1, string char2)
    {
        bool MatchChar = false;
        try
        {
            if (char1.ToLower() == char2.ToLower())
            {
                MatchChar = true;
            }
            else
            {
                if ((char1.Length == 0) || (char2.Length == 0))
                    return false;
                // When the strings differ, only their first characters are compared, through their
                // ASCII upper/lower offset of 32.
                int ichar1 = ord(char1);
                int ichar2 = ord(char2);
                if ((ichar1 > 64) && (ichar1 < 91))
                {
                    if (ichar2 == ichar1 + 32)
                        return true;
                }
                else if ((ichar1 > 96) && (ichar1 < 123))
                {
                    if (ichar2 == ichar1 - 32)
                        return true;
                }
            }
        }
        catch
        {
        }

        return MatchChar;
    }


    /// <summary>
    /// Accepts only unbroken Base64 whose length is a multiple of four and whose decoded bytes are
    /// all 200 or less, so encoded binary data with high bytes is rejected even when it decodes.
    /// </summary>
    public static bool IsBase64String(this string base64String)
    {
        if (string.IsNullOrEmpty(base64String) || base64String.Length % 4 != 0
           || base64String.Contains(" ") || base64String.Contains("\t") || base64String.Contains("\r") || base64String.Contains("\n"))
            return false;
        try
        {
            var dat = Convert.FromBase64String(base64String);
            foreach (var b in dat)
            {
                if (b > 200)
                    return false;
            }
            return true;
        }
        catch (Exception)
        {
        }
        return false;
    }


    /// <summary>
    /// \d matches any Unicode decimal digit, not only ASCII 0-9.
    /// </summary>
    public static bool HasNum(string text)
    {
        Regex rx = new Regex(@"\d+");
        return rx.IsMatch(text);
    }


    /// <summary>
    /// Requires at least one character, and every character must be a decimal digit, so signs,
    /// decimal points and spaces make it false.
    /// </summary>
    public static bool IsNumeric(string x)
    {
        return !string.IsNullOrEmpty(x) && x.All(char.IsDigit);
    }


    /// <summary>
    /// Returns the text between the first before marker at or after start and the next after
    /// marker, optionally with the markers put back on. An empty after means the rest of the
    /// string. With ignoreCase the source is lowercased, so the returned text is lowercase. Any
    /// exception yields an empty string.
    /// </summary>
    public static string StringBetween(this string src, string before = "%", string after = "%", bool keepEnds = false, int maxLen = 0, bool ignoreCase = false, int start = 0)
    {
        try
        {
            var val = string.Empty;

            if (ignoreCase)
            {
                src = src.ToLower();
                before = before.ToLower();
                after = after.ToLower();
            }

            if (!string.IsNullOrEmpty(before))
                start = src.IndexOf(before, start);

            int end = 0;
            if (string.IsNullOrEmpty(after))
                end = src.Length;
            else
                end = src.IndexOf(after, start + before.Length);
            // A closing marker at index 0 is not accepted, because end must be greater than zero.
            if (start >= 0 && end > 0)
            {
                start += before.Length;
                val = src.Substring(start, end - start);
                // When both markers are the same and the text is longer than maxLen, the closing
                // marker becomes the next opening one. Example: "%abcdefgh%x%" with maxLen 3 skips
                // "abcdefgh" and yields "x".
                while (maxLen > 0 && before == after && val.Length > maxLen)
                {
                    start = end;
                    end = src.IndexOf(after, start + before.Length);
                    if (end > 0)
                    {
                        start += before.Length;
                        val = src.Substring(start, end - start);
                    }
                    else
                        break;
                }
            }
            else
            {
                // When no closing marker is found, keepEnds gives an empty string. Otherwise the
                // remainder of src from the opening marker onward is returned.
                if (end <= 0 & keepEnds)
                    return string.Empty;

                if (start >= 0)
                    val = src.Substring(start);
                else
                    return string.Empty;
            }

            // A result that is still longer than maxLen after the sliding above is rejected as a
            // whole.
            if (maxLen > 0 && val.Length > maxLen)
                return string.Empty;

            if (keepEnds)
                val = before + val + after;
            return val;
        }
        catch
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// Finds the first marked token, removes every case-insensitive copy of the whole token
    /// (markers included) from src, and returns its inner text. Callers such as GetFixedCheck rely
    /// on this removal to make their loops advance.
    /// </summary>
    public static string StringBetween(ref string src, string before = "%", string after = "%", int maxLen = 0, bool ignoreCase = false, int start = 0)
    {
        string v = StringBetween(src, before, after, true, maxLen, ignoreCase);
        if (string.IsNullOrEmpty(v))
            return string.Empty;
        // Called as a static method, this is the regex-based case-insensitive Replace defined
        // below, not string.Replace.
        src = Replace(src, v, string.Empty);
        return StringBetween(v, before, after, false, maxLen, ignoreCase);
    }


    /// <summary>
    /// Page numbers start at 1. The page break may use the %TAB%/%LF%/%n% notation of ReplaceAscii.
    /// A page number of 0, a negative number or one past the last page returns the whole text.
    /// </summary>
    public static string GetTextPage(this string text, int pageNumber, string pageBreak)
    {
        var pageBreaks = text.Split(new[] { ReplaceAscii(pageBreak) }, StringSplitOptions.None);
        if (pageBreaks.Length >= pageNumber && pageNumber > 0)
            return pageBreaks[pageNumber - 1];
        return text;
    }


    /// <summary>
    /// Luhn checksum over the digits only, so spaces and dashes are ignored. From the right, every
    /// second digit is doubled and its digits summed; the total must be a multiple of 10. Example:
    /// "18" → 8 + (1×2) = 10 → valid.
    /// </summary>
    public static bool IsValidCreditCard(string creditCardNumber)
    {
        if (string.IsNullOrEmpty(creditCardNumber))
            return false;

        return creditCardNumber
                .Where(e => e >= '0' && e <= '9')
                .Reverse()
                .Select((e, i) => (e - 48) * (i % 2 == 0 ? 1 : 2))
                .Select(e => (e / 10) + (e % 10))
                .Sum() % 10 == 0;
    }


    /// <summary>
    /// Classic dynamic-programming edit distance with insert, delete and substitute each costing 1;
    /// "kitten" to "sitting" is 3. The table holds (len+1)×(len+1) ints, so memory grows with the
    /// product of the lengths.
    /// </summary>
    public static int LevenshteinDistance(string s, string t)
    {
        // Check For empty strings
        int xLen = s.Length;
        int yLen = t.Length;
        int[,] dist = new int[xLen + 1, yLen + 1];

        if (xLen == 0)
            return yLen;
        if (yLen == 0)
            return xLen;

        // The first column and first row hold the cost of deleting or inserting every character up
        // to that point; the increment inside the indexer fills them.
        for (int i = 0; i <= xLen; dist[i, 0] = i++) { }
        for (int j = 0; j <= yLen; dist[0, j] = j++) { }

        for (int i = 1; i <= xLen; i++)
        {
            for (int j = 1; j <= yLen; j++)
            {
                int cost = t[j - 1] == s[i - 1] ? 0 : 1;
                dist[i, j] = Math.Min(Math.Min(dist[i - 1, j] + 1, dist[i, j - 1] + 1), dist[i - 1, j - 1] + cost);
            }
        }
        return dist[xLen, yLen];
    }


    /// <summary>
    /// Edit distance as a percentage of s's length, capped at 100. Example: "abcd" vs "abce" → 1/4
    /// → 25.0.
    /// </summary>
    public static double LevenshteinPercent(this string s, string t)
    {
        // Check For empty strings
        if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(t))
            return 100.0;
        // When the lengths differ by more than half of s's length, 100 is returned without
        // computing the distance; "ab" vs "abcd" differ by 2 > 1.
        if (Math.Abs(s.Length - t.Length) > s.Length * 0.5)
            return 100.0;
        var dist = LevenshteinDistance(s, t);
        var val = (dist / (double)s.Length) * 100;
        if (val > 100)
            return 100;
        return val;
    }


    /// <summary>
    /// Title-cases with the current thread culture, ignoring user overrides; .NET's ToTitleCase
    /// leaves words that are entirely uppercase unchanged. Any failure returns s unchanged.
    /// </summary>
    public static string TitleCase(string s)
    {
        try
        {
            var name = Thread.CurrentThread.CurrentCulture.ToString();
            CultureInfo ci = new CultureInfo(name, false);
            TextInfo ti = ci.TextInfo;
            return ti.ToTitleCase(s);
        }
        catch
        {
            return s;
        }
    }


    /// <summary>
    /// TrimType is a sum of flags. 1024 collapses doubled line breaks. 512 replaces control and
    /// non-ASCII characters other than CR/LF. 256 replaces non-digits, 128 non-letters, 32 anything
    /// not a letter, digit or space. 64 turns line breaks into spaces; 16 collapses double spaces.
    /// 8 replaces line breaks, 4 spaces and tabs. 2 trims the end and 1 the start. Steps always run
    /// from the highest flag down; 16384 is ignored.
    /// </summary>
    public static string TrimSpace(string text, int TrimType, string replacement)
    {
        string cleanText = text;
        string retval = string.Empty;
        // Each flag is tested with >= and then subtracted, which decodes a sum of distinct flags
        // from 1 to 1024 correctly. Example: 19 = 16+2+1 turns "  a   b  " into " a b " and then
        // "a b".
        if (TrimType >= 16384)
            TrimType -= 16384;
        try
        {
            if (TrimType >= 1024)
            {
                retval = '\n' + '\n'.ToString();
                // ReplaceAll repeats until no doubled pair is left, so runs of any length collapse
                // to a single replacement.
                cleanText = ReplaceAll(cleanText, retval, replacement);
                retval = '\r' + '\r'.ToString();
                cleanText = ReplaceAll(cleanText, retval, replacement);
                retval = Environment.NewLine + Environment.NewLine;
                cleanText = ReplaceAll(cleanText, retval, replacement);
                TrimType -= 1024;
            }

            if (TrimType >= 512)
            {
                string clean = string.Empty;
                foreach (char c in cleanText.ToCharArray())
                {
                    if (c <= 31 || c >= 127)
                    {
                        switch (c)
                        {
                            // Line breaks are left for the newline-specific flags 64 and 8 to
                            // handle.
                            case '\n':
                            case '\r':
                                break;
                            default:
                                clean = clean + replacement;
                                continue;
                        }
                    }
                    clean = clean + c.ToString();
                }
                cleanText = clean;
                TrimType -= 512;
            }

            if (TrimType >= 256)
            {
                string clean = string.Empty;
                foreach (char c in cleanText.ToCharArray())
                {
                    if (!char.IsNumber(c))
                        clean = clean + replacement;
                    else
                        clean = clean + c.ToString();
                }
                cleanText = clean;
                TrimType -= 256;
            }

            if (TrimType >= 128)
            {
                string clean = string.Empty;
                foreach (char c in cleanText.ToCharArray())
                {
                    if (!char.IsLetter(c))
                        clean = clean + replacement;
                    else
                        clean = clean + c.ToString();
                }
                cleanText = clean;
                TrimType -= 128;
            }
            if (TrimType >= 64)
            {
                cleanText = cleanText.Replace(Environment.NewLine, " ");
                cleanText = cleanText.Replace('\n', ' ');
                cleanText = cleanText.Replace('\r', ' ');
                TrimType -= 64;
            }

            if (TrimType >= 32)
            {
                string clean = string.Empty;
                foreach (char c in cleanText.ToCharArray())
                {
                    if (!char.IsLetter(c) && !char.IsNumber(c) && c != ' ')
                        clean = clean + replacement;
                    else
                        clean = clean + c.ToString();
                }
                cleanText = clean;
                TrimType -= 32;
            }

            if (TrimType >= 16)
            {
                cleanText = ReplaceAll(cleanText, "  ", " ");
                TrimType -= 16;
            }

            if (TrimType >= 8)
            {
                cleanText = cleanText.Replace(Environment.NewLine, replacement);
                cleanText = cleanText.Replace('\n'.ToString(), replacement);
                cleanText = cleanText.Replace('\r'.ToString(), replacement);
                TrimType -= 8;
            }

            if (TrimType >= 4)
            {
                cleanText = cleanText.Replace(' '.ToString(), replacement);
                cleanText = cleanText.Replace('\t'.ToString(), replacement);
                TrimType -= 4;
            }

            if (TrimType >= 2)
            {
                cleanText = cleanText.TrimEnd();
                TrimType -= 2;
            }

            if (TrimType >= 1)
            {
                cleanText = cleanText.TrimStart();
                TrimType -= 1;
            }
        }
        catch (Exception exc)
        {
            // On failure, the text as cleaned so far is returned, and only a trace message records
            // the error.
            Trace.WriteLine("Error in TrimSpace: " + exc.Message);
        }
        return cleanText;
    }


    /// <summary>
    /// Pads with leading zeros to at least length; longer values are returned unchanged, so "-1"
    /// stays "-1" at length 2.
    /// </summary>
    public static string L0Pad(string value, int length)
    {
        while (value.Length < length)
            value = "0" + value;
        return value;
    }


    /// <summary>
    /// StreamWriter defaults to UTF-8 without a byte-order mark. The writer is flushed but not
    /// disposed, because disposing it would close the returned stream. The stream is rewound to 0
    /// and belongs to the caller.
    /// </summary>
    public static MemoryStream StringToStream(string s)
    {
        MemoryStream stream = new MemoryStream();
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(s);
        writer.Flush();
        stream.Seek(0, SeekOrigin.Begin);
        return stream;
    }


    public static string StreamToString(MemoryStream m)
    {
        // Rewinding lets a stream that was just written be read from the start; the reader is not
        // disposed, so m stays open.
        m.Position = 0;
        return new StreamReader(m).ReadToEnd();
    }


    /// <summary>
    /// Returns the value of the longest suffix that int.TryParse accepts, or -1 when even the last
    /// character does not parse. Example: "Item42" → "2", then "42", then "m42" fails → 42.
    /// TryParse allows a leading sign and surrounding spaces, so those can become part of the
    /// suffix.
    /// </summary>
    public static int NumberPart(string str)
    {
        int i = 1;
        int j = -1;
        int reti = -1;
        string s = str.Substring(str.Length - i);
        while (int.TryParse(s, out j))
        {
            reti = j;
            i += 1;
            if (i > str.Length)
                break;
            s = str.Substring(str.Length - i);
        }
        return reti;
    }


    /// <summary>
    /// Returns the trimmed text after the last occurrence of del. When del does not occur, val is
    /// returned untrimmed.
    /// </summary>
    public static string LastPart(string val, string del)
    {
        string tmpval = val;
        try
        {
            if (tmpval.Contains(del))
                tmpval = tmpval.Split(new[] { del }, StringSplitOptions.None).Last().Trim();
        }
        catch { }
        return tmpval;
    }


    /// <summary>
    /// Only an empty s is checked, so an empty value still adds a trailing separator.
    /// </summary>
    public static string Append(string s, string separator, string value)
    {
        if (string.IsNullOrEmpty(s))
            return value;
        return s + separator + value;
    }


    /// <summary>
    /// A negative length, or a null value, ends in the catch and returns value unchanged.
    /// </summary>
    public static string Left(string value, int length)
    {
        try
        {
            if (length >= value.Length)
                return value;
            else
                return value.Substring(0, length);
        }
        catch
        {
            return value;
        }
    }


    /// <summary>
    /// Tries to add key, value to dictionary, or replace value if replace = true;
    /// </summary>
    /// <param name="dict"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void TryAdd(ref Dictionary<string, string> dict, string key, string value, bool replace = false)
    {
        // An existing key keeps its old value unless replace is set.
        if (!dict.ContainsKey(key))
            dict.Add(key, value);
        else if (replace)
            dict[key] = value;
    }

    #region strings

    /// <summary>
    /// CR and LF are deleted rather than turned into spaces, so "a\r\nb" becomes "ab".
    /// </summary>
    public static string OneLine(string val)
    {
        if (!string.IsNullOrEmpty(val))
            return val.Replace("\n", "").Replace("\r", "");
        return val;
    }


    public static string OneWord(string val)
    {
        return OneLine(val).Replace(" ", "");
    }


    /// <summary>
    /// A length of 0 or less returns an empty string.
    /// </summary>
    public static string TrimTo(string val, int len)
    {
        if (val.Length > len && len > 0)
            return val.Substring(0, len);
        if (len <= 1)
            return string.Empty;
        return val;
    }


    public static string RemoveDuplicates(string val, string delimiter)
    {
        // Empty segments are dropped and repeated segments are kept once.
        var parts = val.Split(new[] { delimiter }, StringSplitOptions.None).Where(x => x != string.Empty).Distinct();
        var newVal = "";
        foreach (var p in parts)
            newVal += p + delimiter;
        // Only one character is cut from the end, so the trailing delimiter is removed completely
        // only when it is one character long. Example: "a,b,,a" with "," → "a,b".
        if (!string.IsNullOrEmpty(newVal))
            return newVal.Substring(0, newVal.Length - 1);
        return string.Empty;
    }


    public static string Depunctuate(string s)
    {
        return s.Replace("-", "").Replace(".", "").Replace(",", "");
    }


    /// <summary>
    /// Removes time in 00:00 format
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string RemoveTime(string d)
    {
        // Only a string whose first colon sits third from the end is trimmed: its last five
        // characters, the time, are removed and the remainder is trimmed.
        if (d.Contains(":") && d.Length > 5 && d.IndexOf(":") == (d.Length - 3))
            d = d.Substring(0, d.Length - 5).Trim();
        return d;
    }


    /// <summary>
    /// Is this between 1-12
    /// </summary>
    /// <param name="m"></param>
    /// <returns></returns>
    public static bool IsMonth(string m)
    {
        // CInt truncates decimals and maps text that does not parse to 0, so "3.9" counts as month
        // 3 and "x" fails.
        if (CInt(m) >= 1 && CInt(m) <= 12)
            return true;
        return false;
    }


    /// <summary>
    /// Is this between 1-31
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static bool IsDay(string d)
    {
        if (CInt(d) >= 1 && CInt(d) <= 31)
            return true;
        return false;
    }


    /// <summary>
    /// Is this a year, between min and max
    /// </summary>
    /// <param name="y"></param>
    /// <param name="minYear"></param>
    /// <param name="maxYear"></param>
    /// <returns></returns>
    public static bool IsYear(string y, int minYear = 1900, int maxYear = 2099)
    {
        // Two-digit years such as "99" fall below the default minimum and are rejected.
        if (CInt(y) >= minYear && CInt(y) <= maxYear)
            return true;
        return false;
    }


    /// <summary>
    /// Is this within 150 years of now?
    /// </summary>
    /// <param name="d"></param>
    /// <param name="checkSeps"></param>
    /// <returns></returns>
    public static bool CheckDate(string d, bool checkSeps = true)
    {
        // The first parse uses the current culture, so whether a day-first or month-first string
        // parses depends on the machine's settings.
        bool valid = DateTime.TryParse(d, out DateTime dt);
        if (checkSeps)
        {
            // With checkSeps, the text must have exactly three dash-separated parts. The first two
            // must be a day and a month in either order, and the third a four-digit-range year
            // accepted by IsYear.
            var dparts = d.Split('-');
            valid = valid && dparts.Length == 3;
            if (valid)
            {
                if ((IsDay(dparts[0]) && IsMonth(dparts[1])) || (IsDay(dparts[1]) && IsMonth(dparts[0])))
                    valid = IsYear(dparts[2]);
                else valid = false;
            }
        }
        if (valid)
        {
            // Years exactly 150 away from the current year, or further, are rejected.
            if (dt.Year <= DateTime.Now.Year - 150 || dt.Year >= DateTime.Now.Year + 150)
                return false;
        }
        return valid;
    }


    /// <summary>
    /// Try to read d as date
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static bool TryDate(ref string d)
    {
        // d keeps this dash normalization even when every attempt below fails.
        d = NormalizeDash(d);
        var tmpval = d;
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }

        // replace 7/30/2024 with 7-30-2024
        tmpval = ReplaceSeparators(tmpval);
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }

        // convert letters to numbers and check again
        tmpval = LetterNumbers(d);
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }
        tmpval = ReplaceSeparators(tmpval);
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }
        // replace 12-20-to-24 with 12-20-2024
        tmpval = ReplaceNumericSeps(LetterNumbers(d));
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }

        // convert all separators to dash and check again
        tmpval = NormalizeSeparators(tmpval, true);
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }

        // remove all but numbers and dash (checks boxes)
        tmpval = RemoveChars(d, "[^0-9-]");
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }

        // insert -'s and check this again
        tmpval = InsertDateSeps(d);
        if (CheckDate(tmpval))
        {
            d = tmpval;
            return true;
        }

        return false;
    }


    /// <summary>
    /// Inputs longer than five characters have a "1" surrounded by spaces (an OCR misread of a
    /// separator) turned into a dash. Example: "10 1 11 1 1999" → "10-11-1999". The " 1" rule also
    /// changes any digit group that starts with 1 after a space.
    /// </summary>
    public static string ReplaceNumericSeps(string d)
    {
        if (d.Length > 5)
        {
            d = d.Replace(" 1 ", "-");
            d = d.Replace(" 01:", "-");
            d = d.Replace(" 1", "-");
        }
        return d;
    }


    /// <summary>
    /// Replace the second space/slash/dash with -'s
    /// Add a 0 at the beginning if length >=8 or 6 chars
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string ReplaceSeparators(string d)
    {
        // Lengths 9, 7 and 6 are dates with a one-digit component, which get zero-padded. Example:
        // "3/15/1999" → "03/15/1999" and "12/5/1999" → "12/05/1999". Lengths 10 and 8 then get
        // dashes at positions 2 and 5, so both examples end as "MM-dd-yyyy" shaped strings with
        // dashes.
        var ret = d;
        if (d.Length == 9 || d.Length == 7 || d.Length == 6)
        {
            if (Strings.separatorChars.Contains(d[1].ToString()))
            {
                if (d[1] != '1')
                    ret = "0" + d;
                else if (CInt(d[0].ToString()) > 1 && d[1] == '1')
                    ret = "0" + d[0].ToString() + "-" + d.Substring(2);
            }
            if (ret.Length > 6)
            {
                if (Strings.separatorChars.Contains(ret[4].ToString()) && ret[4] != '1')
                {
                    ret = ret.Substring(0, 3) + "0" + ret.Substring(3);
                }
            }
        }
        if (ret.Length == 10 || ret.Length == 8)
        {
            d = ret;
            // When position 2 is not a separator, the first five characters are kept as they are.
            if (separatorChars.Contains(ret[2].ToString()))
                ret = ret.Substring(0, 2) + "-" + ret.Substring(3, 2);
            else
                ret = ret.Substring(0, 5);
            if (separatorChars.Contains(d[5].ToString()))
                ret = ret + "-" + d.Substring(6);
            else
                ret += d.Substring(5);
        }
        return ret;
    }


    /// <summary>
    /// Is this only made up of 'separators'
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static bool AllSeparators(string d)
    {
        // All ones is excluded, because it can be a real number rather than a row of separator
        // strokes.
        if (d == "111111") return false;

        // An empty string contains no non-separator, so it returns true; FixDate uses this to
        // blank out fields left empty.
        foreach (char x in d.ToCharArray())
        {
            if (!separatorChars.Contains(x.ToString()))
                return false;
        }
        return true;
    }


    /// <summary>
    /// Just remove extra spaces around dashes
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string NormalizeDash(string d)
    {
        // Spaces around a dash are removed first, and then runs of dashes collapse to one, so "3 -
        // - 5" ends as "3-5".
        d = d.Replace(" - ", "-");
        d = d.Replace("- ", "-");
        d = d.Replace(" -", "-");
        while (d.Contains("--"))
            d = d.Replace("--", "-");
        return d;
    }


    /// <summary>
    /// Replace all separator chars with a dash
    /// </summary>
    /// <param name="d"></param>
    /// <param name="aggressive">use only this with a regex replacement</param>
    /// <returns></returns>
    private static string NormalizeSeparators(string d, bool aggressive = false)
    {
        string ret = NormalizeDash(d);
        foreach (string sep in separatorChars)
        {
            // Spaces and "1" are never turned into dashes here, because they also occur inside
            // real dates.
            if (sep != " " && sep != "1")
            {
                if (aggressive || (!aggrressiveSeps.Contains(sep)))
                    ret = ret.Replace(sep, "-");
            }
        }
        ret = NormalizeDash(ret);
        // Leading and trailing dashes left over from stripped separators are removed before
        // ReplaceSeparators pads components by position.
        if (ret.StartsWith("-"))
            ret = ret.Substring(1).Trim();
        if (ret.EndsWith("-"))
            ret = ret.Substring(0, ret.Length - 1);
        // check for separator
        ret = ReplaceSeparators(ret);
        return ret;
    }


    /// <summary>
    /// Insert -'s in a date strip false
    /// </summary>
    /// <param name="d"></param>
    /// <param name="stripFirst">strip all but numbers</param>
    /// <returns></returns>
    private static string InsertDateSeps(string d, bool stripFirst = true)
    {
        // Six or eight digits are split 2-2-rest: "031599" → "03-15-99" and "03151999" →
        // "03-15-1999". Any other digit count is returned as bare digits.
        if (stripFirst)
            d = RemoveChars(d, "[^0-9]");
        // This dash check can only matter when stripFirst is false, since stripping removes all
        // dashes.
        if (!d.Contains("-"))
        {
            if (d.Length == 6)
                return d.Substring(0, 2) + "-" + d.Substring(2, 2) + "-" + d.Substring(4);
            if (d.Length == 8)
                return d.Substring(0, 2) + "-" + d.Substring(2, 2) + "-" + d.Substring(4);
        }
        return d;
    }


    /// <summary>
    /// Try to match a valid date using various regex match strings
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    private static string MatchDateReg(string d)
    {
        // try base match
        string mtch = Regex.Match(d, @"([0-9]{1,2}[-]{0,1}[0-9]{1,2}[-]{0,1}([0-9]{4}|[0-9]{2}))", RegexOptions.None).Value;
        // The match is passed through InsertDateSeps, which strips the dashes and inserts new ones
        // only for six or eight digits; other matches come back as bare digits.
        if (!string.IsNullOrEmpty(mtch) && mtch.Length >= 6)
            return InsertDateSeps(mtch);

        mtch = Regex.Match(d, @"([0-9]{4}[-]{1}([0-9]{4}))", RegexOptions.None).Value;
        // "dddd-dddd" is re-split after two digits: "0315-1999" → "03-15-1999".
        if (!string.IsNullOrEmpty(mtch) && mtch.Length >= 6)
            return mtch.Substring(0, 2) + "-" + mtch.Substring(2, 7);

        // match replaced ^ with -
        mtch = Regex.Match(d.Replace("^", "-"), @"([0-9]{1,2}[-]{1}[0-9]{1,2}[-]{1}([0-9]{4}|[0-9]{2}))", RegexOptions.None).Value;
        if (!string.IsNullOrEmpty(mtch) && mtch.Length >= 6)
            return InsertDateSeps(mtch);

        // match removed ^ characters
        mtch = Regex.Match(d.Replace("^", ""), @"([0-9]{1,2}[-]{0,1}[0-9]{1,2}[-]{0,1}([0-9]{4}|[0-9]{2}))", RegexOptions.None).Value;
        if (!string.IsNullOrEmpty(mtch) && mtch.Length >= 6)
            return InsertDateSeps(mtch);

        // date certain date seps
        mtch = Regex.Match(d, @"([0-9]{1,2}[-]{0,1}[0-9]{1,2}[-]{0,1}([0-9]{4}|[0-9]{2}))", RegexOptions.None).Value;
        if (!string.IsNullOrEmpty(mtch) && mtch.Length >= 6)
            return InsertDateSeps(mtch);

        return d;
    }


    /// <summary>
    /// try the cases where there's an extra 1 on the front or back of the string
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string TryReplaceExtraOnes(string d)
    {
        // Each candidate is checked with TryDate, which writes the normalized form back into tmp,
        // and the first success is returned; otherwise d is returned unchanged. Example:
        // "0311511999" has '1' at positions 2 and 5, becomes "03151999", and TryDate can then
        // insert dashes.
        var tmp = d;
        // An 11-character string is treated as a 10-character date with a stray leading or
        // trailing '1'.
        if (d.Length == 11 && d.EndsWith("1"))
        {
            tmp = d.Substring(0, d.Length - 1);
            if (TryDate(ref tmp))
                return tmp;
        }
        if (d.Length == 11 && d.StartsWith("1"))
        {
            tmp = d.Substring(1);
            if (TryDate(ref tmp))
                return tmp;
        }
        // A '1' or an '8' at both separator positions of an 8- or 10-character string is treated
        // as a misread separator and removed.
        if ((d.Length == 8 || d.Length == 10) && ((d.Substring(2, 1) == "1" && d.Substring(5, 1) == "1")
            || (d.Substring(2, 1) == "8" && d.Substring(5, 1) == "8")))
        {
            tmp = d.Substring(0, 2) + d.Substring(3, 2) + d.Substring(6);
            if (TryDate(ref tmp))
                return tmp;
        }

        // For 7- and 9-character strings, a stray '1' is tried at the end, at the start, at
        // position 4 and at position 2, in that order.
        if (d.Length == 7 || d.Length == 9)
        {
            if (d.EndsWith("1"))
            {
                tmp = d.Substring(0, d.Length - 1);
                if (TryDate(ref tmp))
                    return tmp;
            }
        }

        if (d.Length == 7 || d.Length == 9)
        {
            if (d.StartsWith("1"))
            {
                tmp = d.Substring(1);
                if (TryDate(ref tmp))
                    return tmp;
            }
        }
        if (d.Length == 7 || d.Length == 9)
        {
            if (d.Substring(4, 1) == "1")
            {
                tmp = d.Substring(0, 4) + d.Substring(5);
                if (TryDate(ref tmp))
                    return tmp;
            }
        }
        if (d.Length == 7 || d.Length == 9)
        {
            if (d.Substring(2, 1) == "1")
            {
                tmp = d.Substring(0, 2) + d.Substring(3);
                if (TryDate(ref tmp))
                    return tmp;
            }
        }
        return d;
    }


    /// <summary>
    /// Try to fix a date field by using the different replace algorithms
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string FixDate(string d, bool FixBoxes = false, bool FixCombs = false)
    {
        // Each stage calls TryDate, which normalizes d in place, so later stages work on the
        // already rewritten text even when earlier checks fail.
        if (TryDate(ref d))
            return d;
        if (d.Contains("\n"))  //  take larges word
        {
            // For multi-line input, the first line is used when it has 5 to 12 characters, and
            // then the second line. Otherwise the longer of the first two lines is used, with ties
            // going to the second.
            var parts = d.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                d = string.Empty;
            else if (parts[0].Length >= 5 && parts[0].Length <= 12)
                d = parts[0];
            else if (parts.Length == 1)
                d = parts[0];
            else if (parts[1].Length >= 5 && parts[1].Length <= 12)
                d = parts[1];
            else if (parts[0].Length > parts[1].Length)
                d = parts[0];
            else d = parts[1];
        }
        if (FixBoxes)
            d = d.Replace("Y", "").Replace("M", "").Replace("D", "");
        if (FixCombs)
            d = d.Replace(".", "");
        d = NormalizeSeparators(d);
        // check for all separators (Must come after normalize seps)
        if (FixBoxes && AllSeparators(d)) return "";

        if (TryDate(ref d))
            return d;
        d = NormalizeYear(d);
        if (TryDate(ref d))
            return d;

        if (FixBoxes)
        {
            d = NormalizeSeparators(d, true);
            if (TryDate(ref d))
                return d;
            // check for all separators (Must come after normalize seps)
            if (AllSeparators(d)) return "";
            d = NormalizeYear(d, true);
            if (TryDate(ref d))
                return d;
        }
        if (FixBoxes)
        {
            d = TryReplaceExtraOnes(d);
            if (TryDate(ref d))
                return d;
            var tryboxes = TryReplaceExtraOnes(RemoveChars(d, "[^0-9-]"));
            if (TryDate(ref tryboxes))
                return tryboxes;
        }

        // The final TryDate result is not checked, so the returned string may not be a valid date;
        // callers that need certainty must check it again.
        d = MatchDateReg(d);
        TryDate(ref d);

        return d;
    }


    /// <summary>
    /// Try to fix misread years
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    private static string NormalizeYear(string d, bool checkComb = false)
    {
        // Inputs of five characters or fewer are returned after only the "Z01" fix.
        d = d.Replace("Z01", "201");
        if (d.Length <= 5)
            return d;
        if (checkComb)
        {
            var comb = d.Substring(d.Length - 5);
            // With checkComb, a trailing five-character group that starts "119" or "120" has its
            // first '1' replaced by a dash. Replace changes every occurrence of that group, not
            // just the last one.
            if (comb.StartsWith("119") || comb.StartsWith("120"))
            {
                if (d.Length >= 9)
                    d = d.Replace(comb, "-" + comb.Substring(1));
            }
        }
        string mtch;
        // match 20xy
        mtch = Regex.Match(d, @"([12][90][0-9][0-9])", RegexOptions.RightToLeft).Value;
        if ((!string.IsNullOrEmpty(mtch)) && d.Length > 6)
        {
            var ind = d.LastIndexOf(mtch);
            if (ind > 0 && ind < (d.Length - 4))
                d = d.Substring(0, ind + 4);
            if (checkComb && d.Length >= 9)
            {
                // With checkComb, a '1' directly before the year is dropped, since it is taken for
                // a misread separator.
                if (ind > 0 && d.Substring(ind - 1, 1) == "1")
                    d = d.Substring(0, ind - 1) + d.Substring(ind);
            }
        }
        return d;
    }


    /// <summary>
    /// Remove words and fix common misreadings of month words
    /// </summary>
    /// <param name="d"></param>
    /// <returns></returns>
    public static string FixDateWords(string d, string country = "US")
    {
        // All replacements are case-sensitive and run in this order before AmbigDate reformats the
        // result.
        string result = d;
        if (!string.IsNullOrEmpty(result))
        {
            result = result.Replace("0ct", "Oct");
            result = result.Replace("3an", "Jan");
            result = result.Replace("2U20", "2020");
            result = result.Replace("abr", "apr");
            result = result.Replace("mai", "may");
            result = result.Replace("maj", "may");
            result = result.Replace("pri1", "pril");
            result = result.Replace("2Ò2", "202");
            result = result.Replace("2O2", "202");
            // Exactly one whitespace character is removed, so "0 15 2017" style text stays
            // unchanged while a single space gets joined.
            if (result.ToCharArray().Count(char.IsWhiteSpace) == 1)  //  0 15 2017
                result = result.Replace(" ", "");
            result = AmbigDate(result, country);
        }
        return result;
    }


    public static string FindYear(string d)
    {
        string nonNumeric = NumberLetters(d);
        // Only the letter-to-digit cleaned digits are kept. The loop then checks whether they end
        // in any year from five years ago through next year and returns that year, or an empty
        // string.
        nonNumeric = RemoveNonNumber(d);
        for (int i = DateTime.Now.Year - 5; i < DateTime.Now.Year + 2; i++)
        {
            if (nonNumeric.EndsWith(i.ToString()))
                return i.ToString();
        }
        return "";
    }


    /// <summary>
    /// Parse ambiguous dates U.S = MM/dd/yy, GB = dd/MM/yyyy
    /// </summary>
    /// <param name="d"></param>
    /// <param name="country"></param>
    /// <returns></returns>
    public static string AmbigDate(string d, string country)
    {
        // Reshapes compact inputs and then parses with US or British day/month order, returning
        // the date as yyyy-MM-dd. If parsing fails, the reshaped d is returned.
        try
        {
            // A nine-character string made of a three-character non-numeric prefix and six digits
            // is split into "Mon dd yyyy" style parts with spaces.
            if (d.Length == 9 && IsNumeric(d.Substring(3)) && !IsNumeric(d.Substring(0, 3))) d = d.Substring(0, 3) + " " + d.Substring(3, 2) + " " + d.Substring(5);
            // An eight-digit string starting with "20" is split 4-2-2 as year-month-day; any other
            // eight-digit string is split 2-2-4.
            if (d.Length == 8)  // 100203 else an error: 60700 style or 20180605 
            {
                if (!d.StartsWith("20"))
                {
                    if (d == RemoveNonNumber(d).Replace("-", "").Replace("/", ""))
                    {
                        d = d.Substring(0, 2) + "-" + d.Substring(2, 2) + "-" + d.Substring(4, 4);
                    }
                }
                else
                {
                    if (d == RemoveNonNumber(d).Replace("-", "").Replace("/", ""))
                    {
                        d = d.Substring(0, 4) + "-" + d.Substring(4, 2) + "-" + d.Substring(6, 2);
                    }
                }
            }
            if (d.ToUpper().Contains("DAYS"))
                d = d.Substring(0, d.IndexOf("DAYS"));
            string ret = d;
            // Only the first two letters of country count: "US" in any case selects en-US, and any
            // other value selects en-GB.
            if (country.Length > 2)
                country = country.Substring(0, 2);
            if (country.ToUpper() == "US")
            {
                DateTimeFormatInfo USDate = new CultureInfo("en-US", false).DateTimeFormat;
                ret = Convert.ToDateTime(d, USDate).ToString("yyyy-MM-dd");
            }
            else
            {
                DateTimeFormatInfo GBDate = new CultureInfo("en-GB", false).DateTimeFormat;
                ret = Convert.ToDateTime(d, GBDate).ToString("yyyy-MM-dd");
            }
            return ret;
        }
        catch (Exception)
        {
            return d;
        }
    }


    public static string[] StringArray(this string s)
    {
        return new string[] { s };
    }


    /// <summary>
    /// A null array becomes a one-element array. Otherwise the array is resized, which copies it,
    /// so each append costs time proportional to its length.
    /// </summary>
    public static void StringAdd(ref string[] a, string s)
    {
        if (a == null)
            a = new string[1];
        else
            Array.Resize(ref a, a.Length + 1);
        a[a.Length - 1] = s;
    }


    /// <summary>
    /// A blank addVal leaves text unchanged; a blank text is replaced by addVal with no delimiter.
    /// </summary>
    public static string StringAdd(string text, string addVal, string delimiter)
    {
        if (string.IsNullOrWhiteSpace(addVal))
            return text;
        if (string.IsNullOrWhiteSpace(text))
            return addVal;
        return text + delimiter + addVal;
    }

    #endregion

    #region casting
    /// <summary>
    /// "0"/"false" and "1"/"true" are matched first (the words in any case). Any other integer is
    /// true only when positive, and any other text, such as "yes" or "2.5", is false.
    /// </summary>
    public static bool CBool(string value)
    {
        if (string.IsNullOrEmpty(value))
            return false;
        if (value == "0" || value.ToLower() == "false")
            return false;
        if (value == "1" || value.ToLower() == "true")
            return true;
        if (int.TryParse(value, out int val))
            return (val > 0);
        return false;
    }


    public static bool CBool(object value)
    {
        if (value == null)
            return false;
        return CBool(value.ToString());
    }


    /// <summary>
    /// Parses as a double in the current culture and truncates toward zero, so "3.9" → 3 and "-2.7"
    /// → -2. Blank or unparseable text gives defaultValue.
    /// </summary>
    public static int CInt(this string value, int defaultValue = 0)
    {
        if (string.IsNullOrWhiteSpace(value))
            return defaultValue;
        if (double.TryParse(value, out double result))
            return (int)result;
        return defaultValue;
    }


    public static int CInt(object value, int defaultValue = 0)
    {
        if (value == null)
            return 0;
        return CInt(value.ToString(), defaultValue);
    }


    /// <summary>
    /// Null or unparseable values fall back to the current local time, not to a sentinel value.
    /// </summary>
    public static DateTime CDate(object value)
    {
        if (value == null)
            return DateTime.Now;
        if (DateTime.TryParse(value.ToString(), out DateTime result))
            return result;
        return DateTime.Now;
    }


    public static string CStr(object value)
    {
        if (value == null)
            return string.Empty;
        return value.ToString();
    }


    /// <summary>
    /// Returns the UTF-16 code of the first character; an empty string throws.
    /// </summary>
    public static int ord(string character)
    {
        char[] letter = character.ToCharArray();
        return letter[0];
    }


    #endregion

    #region conversion

    /// <summary>
    /// The first line supplies the column names, all typed string, and each later line becomes one
    /// row. A line with more fields than columns throws, and duplicate header names throw.
    /// </summary>
    public static System.Data.DataTable ConvertToDataTable(this string input, char delimiter = '|')
    {
        DataTable dt = new DataTable();

        using (StringReader reader = new StringReader(input))
        {
            var line = reader.ReadLine();
            string[] columns = line.Split(delimiter);
            foreach (string c in columns)
                dt.Columns.Add(c, typeof(string));

            // Reading stops when Peek reports no more characters.
            while (reader.Peek() > 0)
            {
                dt.Rows.Add(reader.ReadLine().Split(delimiter));
            }
        }
        return dt;
    }


    /// <summary>
    /// Moves the decimal point with string operations instead of dividing: 1234 → "1.234" and 45 →
    /// "0.045".
    /// </summary>
    public static string ConvertMSToSeconds(long ms)
    {
        string msText = ms.ToString();
        if (ms >= 1000)
            return msText.Substring(0, msText.Length - 3) + "." + msText.Substring(msText.Length - 3);
        return "0." + msText.PadLeft(3, '0');
    }


    /// <summary>
    /// The first pass splits an acronym from the following capitalised word, and the second splits
    /// a lowercase letter from the next character that is not lowercase. Example: "parseXMLFile" →
    /// "parseXML File" → "parse XML File"; digits count as not lowercase.
    /// </summary>
    public static string SplitCamelCase(this string str)
    {
        var spaced = Regex.Replace(str, @"(\P{Ll})(\P{Ll}\p{Ll})", "$1 $2");
        return Regex.Replace(spaced, @"(\p{Ll})(\P{Ll})", "$1 $2");
    }


    /// <summary>
    /// why oh why doesn't .NET have a string.Remove that IGNORES THE DANG CASE?
    /// </summary>
    /// <param name="str"></param>
    /// <param name="find"></param>
    public static string Replace(this string str, string find, string replacement, bool IgnoreCase = true)
    {
        // Calls written as str.Replace(a, b) bind to string.Replace and stay case-sensitive. Only
        // calls with the IgnoreCase argument, or static calls such as Replace(s, a, b) inside this
        // class, reach this method. The replacement is a regex replacement string, so "$"
        // sequences in it are interpreted.
        try
        {
            if (IgnoreCase)
                return Regex.Replace(str, Regex.Escape(find), replacement, RegexOptions.IgnoreCase);
            else
                return Regex.Replace(str, Regex.Escape(find), replacement);
        }
        catch
        {
            // If the regex path throws, the ordinary case-sensitive replace is used instead.
            return str.Replace(find, replacement);
        }
    }


    /// <summary>
    /// Replaces only the first occurrence of find; when find is absent, str is returned unchanged.
    /// </summary>
    public static string ReplaceFirst(string str, string find, string replace = "")
    {
        if (str == find)
            return replace;
        var ind = str.IndexOf(find);
        if (ind > 0)
            return str.Substring(0, ind) + replace + str.Substring(ind + find.Length);
        if (ind == 0)
            return replace + str.Substring(find.Length);
        return str;
    }


    /// <summary>
    /// "%TAB%" becomes a tab, "%LF%" becomes Environment.NewLine, and every "%n%" with a decimal n
    /// becomes the character with code n, so "%65%" becomes "A". Text between percent signs that is
    /// not a number makes int.Parse throw. The string is then returned as converted up to that
    /// point.
    /// </summary>
    public static string ReplaceAscii(this string str)
    {
        string newStr = str;
        try
        {
            newStr = newStr.Replace("%TAB%", '\t'.ToString());
            newStr = newStr.Replace("%LF%", Environment.NewLine);
            int i = newStr.IndexOf('%');
            int e = newStr.IndexOf('%', i + 1);
            while (i >= 0 && e > 0)
            {
                string v = newStr.Substring(i + 1, e - i - 1);
                int n = int.Parse(v);
                // Every occurrence of the same code is replaced at once, case-insensitively.
                newStr = Replace(newStr, "%" + v + "%", ((char)n).ToString());
                i = newStr.IndexOf('%', i + 1);
                if (i > 0)
                    e = newStr.IndexOf('%', i + 1);
                else
                    e = 0;
            }
        }
        catch (Exception exc)
        {
            Trace.WriteLine("Error in ReplaceAscii: " + exc.Message);
        }
        return newStr;
    }


    /// <summary>
    /// Replacement pairs are read from row 1 onward, so row 0 is never applied and at least two
    /// rows are needed. Both sides go through ReplaceAscii, and each pair runs on the result of the
    /// previous one.
    /// </summary>
    public static string ReplaceChars(string OCRText, string[][] arrOCRReplace)
    {
        if (OCRText.Length > 0 && arrOCRReplace.GetUpperBound(0) > 0)
        {
            for (int i = 1; i <= arrOCRReplace.GetUpperBound(0); i++)
            {
                OCRText = Replace(OCRText, ReplaceAscii(arrOCRReplace[i][0]), ReplaceAscii(arrOCRReplace[i][1]));
            }
        }
        return OCRText;
    }


    /// <summary>
    /// Pairs are applied in the dictionary's enumeration order, each on the result of the previous
    /// one, so overlapping keys can interact.
    /// </summary>
    public static string ReplaceChars(string OCRText, Dictionary<string, string> arrOCRReplace)
    {
        if (OCRText.Length > 0 && arrOCRReplace.Count > 0)
        {
            foreach (var s in arrOCRReplace)
            {
                OCRText = Replace(OCRText, ReplaceAscii(s.Key), ReplaceAscii(s.Value));
            }
        }
        return OCRText;
    }


    /// <summary>
    /// Repeats until no match is left, so "    " with "  " → " " ends as " ". The replacement must
    /// not contain find, or the loop never ends; an empty find throws.
    /// </summary>
    public static string ReplaceAll(string text, string find, string replace)
    {
        if (!string.IsNullOrEmpty(text))
        {
            while (text.Contains(find))
                text = text.Replace(find, replace);
        }
        return text;
    }


    /// <summary>
    /// reg describes the characters to delete, not the ones to keep.
    /// </summary>
    public static string RemoveChars(string text, string reg)
    {
        Regex rx = new Regex(reg);
        return rx.Replace(text, "");
    }


    public static string RemoveNonAlpha(string text)
    {
        Regex rx = new Regex(@"[^a-zA-Z0-9\s,.\-/]");
        return rx.Replace(text, "");
    }


    /// <summary>
    /// Letter look-alikes are turned into digits before everything except digits and dots (and
    /// commas when asked) is dropped. Example: "l2.5O" → "12.50".
    /// </summary>
    public static string RemoveNonNumber(string text, bool comma = false)
    {
        text = LetterNumbers(text);
        var strip = @"[^0-9.]";
        if (comma)
            strip = @"[^0-9.,]";
        Regex rx = new Regex(strip);
        return rx.Replace(text, "").Replace("/", "");
    }


    public static string RemoveNonDate(string text)
    {
        // Slashes and dots become dashes, so "3/15.99" keeps its separators as "3-15-99".
        text = LetterNumbers(text).Replace('/', '-').Replace('.', '-');
        Regex rx = new Regex(@"[^0-9\-]");
        return rx.Replace(text, "");
    }


    public static string RemoveNonAlphaNumeric(string text)
    {
        Regex rx = new Regex(@"[^a-zA-Z0-9]");
        return rx.Replace(text, "");
    }


    public static string RemoveNumbers(string text)
    {
        return RemoveChars(text, "[" + Numbers + "]");
    }


    /// <summary>
    /// Removes the value together with a following delimiter, then with a preceding one, then on
    /// its own. Example: "a;b;c" without "b" → "a;c". Every occurrence is removed, including ones
    /// inside longer values.
    /// </summary>
    public static string RemoveResult(string Result, string Value, string Delimiter)
    {
        return Result.Replace(Value + Delimiter, "").Replace(Delimiter + Value, "").Replace(Value, "");
    }


    /// <summary>
    /// stripChars is a list of characters to replace, which may include "%LF%", "%TAB%" and "%n%"
    /// character codes. Example: TrimChars("a-b c", "- ") → "abc".
    /// </summary>
    public static string TrimChars(string text, string stripChars, string replaceChar = "")
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(stripChars))
            return text;
        string trimText = text;
        string chars = string.Empty;
        if (stripChars.Contains("%LF%"))
        {
            trimText = trimText.Replace(Environment.NewLine, replaceChar);
            // Line breaks are unified to LF, and a doubled LF is collapsed once, before they are
            // replaced, so a CRLF pair yields a single replacement.
            trimText = trimText.Replace("\r", "\n");
            trimText = trimText.Replace("\n\n", "\n");
            trimText = trimText.Replace("\n", replaceChar);
            stripChars = stripChars.Replace("%LF%", "");
        }
        if (stripChars.Contains("%TAB%"))
        {
            trimText = trimText.Replace("\t", replaceChar);
            stripChars = stripChars.Replace("%TAB%", "");
        }

        // get form ascii characters
        do
        {
            // Codes with up to five characters between the percent signs are taken one at a time.
            // Each is removed from stripChars after use, which ends the loop.
            chars = StringBetween(stripChars, "%", "%", true, 5);
            if (!string.IsNullOrEmpty(chars))
            {
                trimText = trimText.Replace(ReplaceAscii(chars), replaceChar);
                stripChars = ReplaceFirst(stripChars, chars, "");
            }
        } while (!string.IsNullOrEmpty(chars));

        if (string.IsNullOrEmpty(stripChars))
            return trimText;

        // Each remaining single character is replaced everywhere, case-sensitively.
        do
        {
            chars = Left(stripChars, 1);
            if (stripChars.Length <= 1)
                stripChars = string.Empty;
            else
                stripChars = stripChars.Substring(1);
            trimText = trimText.Replace(chars, replaceChar);
        } while (!string.IsNullOrEmpty(stripChars));

        return trimText;
    }


    /// <summary>
    /// Finds "password=" or, failing that, "pwd=" case-insensitively, and removes everything up to
    /// and including the next endChar, or up to the end when none follows. Example: "Data
    /// Source=x;Password=abc;" → "Data Source=x;".
    /// </summary>
    public static string RemovePassword(string text, string endChar = ";")
    {
        // connection string special handling
        string val = "password=";
        if (!text.ToLower().Contains(val))
            val = "pwd="; // dsn
        if (!text.ToLower().Contains(val))
            return text;
        var start = StringBetween(text, val, endChar, true, 0, true);
        if (string.IsNullOrWhiteSpace(start))
            start = StringBetween(text, val, "", true, 0, true);
        if (!string.IsNullOrWhiteSpace(start))
            return Replace(text, start, "");
        return text;
    }


    public static string LetterNumbers(string val)
    {
        //  and replace letters such as O with zero etc.
        val = val.Replace("O", "0");
        val = val.Replace("o", "0");
        val = val.Replace("l", "1");
        val = val.Replace("I", "1");
        val = val.Replace("D", "0");
        val = val.Replace("S", "5");
        val = val.Replace("s", "5");
        val = val.Replace("E", "5");
        return val;
    }


    public static string NumberLetters(string text)
    {
        // replace common ocr misreads
        return text.Replace("2", "Z").Replace("1", "I").Replace("5", "S").Replace("7", "T").Replace("3", "B").Replace("8", "B").Replace("0", "O");
    }


    public static string FixCurrency(string curr)
    {
        if (curr == "")
            return curr;
        // The dollar sign is removed and the text uppercased before the fixes, so minus signs are
        // dropped as well. Examples: "1234" → "12.34", "12,50" → "12.50", "7" → "7.00".
        var tmpcurr = curr.Replace("$", "").ToUpper();
        try
        {
            tmpcurr = tmpcurr.Replace(" ", "");
            tmpcurr = tmpcurr.Replace("'", ".");    //  also '
            tmpcurr = tmpcurr.Replace(":", ".");
            tmpcurr = tmpcurr.Replace("O", "0");
            tmpcurr = tmpcurr.Replace("P", "0");
            tmpcurr = tmpcurr.Replace("p", "0");
            tmpcurr = tmpcurr.Replace("|", "");
            tmpcurr = tmpcurr.Replace("(L)", "0");
            tmpcurr = tmpcurr.Replace(".1001", ".00");
            tmpcurr = tmpcurr.Replace("L", "");
            tmpcurr = tmpcurr.Replace("-", "");
            tmpcurr = tmpcurr.Replace("..", ".");
            tmpcurr = tmpcurr.Replace("!00", "00");
            tmpcurr = tmpcurr.Replace(".100", ".00");
            tmpcurr = tmpcurr.Replace("I00", "00");
            // A comma third from the end is read as a decimal comma and becomes a dot.
            if (tmpcurr.LastIndexOf(',') == tmpcurr.Length - 3 && tmpcurr.Length > 3)
                tmpcurr = tmpcurr.Substring(0, tmpcurr.Length - 3) + "." + tmpcurr.Substring(tmpcurr.Length - 2);
            // With no decimal point, the last two characters are taken as cents.
            if (tmpcurr.Length >= 3 && !tmpcurr.Contains("."))  //  add decimal if not after number of chars
                tmpcurr = tmpcurr.Substring(0, tmpcurr.Length - 2) + "." + tmpcurr.Substring(tmpcurr.Length - 2);
            if (tmpcurr.Length < 3 && !tmpcurr.Contains("."))  //  for values less than $0.09
                tmpcurr += ".00";
            if (tmpcurr.EndsWith("."))
                tmpcurr += "00";
        }
        catch
        {
        }
        // Letters, digits, spaces, commas, dots, hyphens and slashes are kept.
        return RemoveNonAlpha(tmpcurr);
    }


    public static string FixCode(string c)
    {
        // Only uppercase ASCII letters and digits are kept, and then one leading I, L or 1 is
        // dropped.
        c = RemoveChars(c, "[^0-9A-Z]");
        if (c.StartsWith("I") || c.StartsWith("L") || c.StartsWith("1"))
            c = c.Substring(1);
        return c;
    }


    public static string FixFormLabel(string text, string label)
    {
        // The label prefix is matched case-sensitively. After it, leading characters from the set
        // |, I, l, 1 are removed repeatedly, so "1I|23" becomes "23".
        if (text.StartsWith(label))
            text = text.Substring(label.Length).Trim();
        while (text.StartsWith("|") || text.StartsWith("I") || text.StartsWith("l") || text.StartsWith("1"))
            text = text.Substring(1);
        return text;
    }


    /// <summary>
    /// Finds or inserts the decimal point of an OCR amount. Example: "1234 56" → "1234.56". "12345"
    /// with two digits gives "123.45". "125" stays "125", since three characters or fewer never get
    /// a point inserted.
    /// </summary>
    public static string FixDecimal(string amt, int digits = 2)
    {
        if (amt == "")
            return amt;
        var tmpamt = amt.Replace("$", "").Replace("=", "");
        if (tmpamt.Trim() == "1")  // "I" misread for blank
            return string.Empty;
        // The characters comma, space, apostrophe, bar, l and i, each third from the end, are read
        // as decimal points. Each test looks at the string as changed by the tests before it.
        if (tmpamt.LastIndexOf(',') == tmpamt.Length - 3 && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - 3) + "." + tmpamt.Substring(tmpamt.Length - 2);
        if (tmpamt.LastIndexOf(' ') == tmpamt.Length - 3 && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - 3) + "." + tmpamt.Substring(tmpamt.Length - 2);
        if (tmpamt.LastIndexOf("'") == tmpamt.Length - 3 && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - 3) + "." + tmpamt.Substring(tmpamt.Length - 2);
        if (tmpamt.LastIndexOf("|") == tmpamt.Length - 3 && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - 3) + "." + tmpamt.Substring(tmpamt.Length - 2);
        if (tmpamt.LastIndexOf("l") == tmpamt.Length - 3 && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - 3) + "." + tmpamt.Substring(tmpamt.Length - 2);
        if (tmpamt.LastIndexOf("i") == tmpamt.Length - 3 && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - 3) + "." + tmpamt.Substring(tmpamt.Length - 2);
        // A '1' in that position counts as a point only when no point exists yet, since it may be
        // a real digit.
        if (tmpamt.LastIndexOf("1") == tmpamt.Length - 3 && !tmpamt.Contains(".") && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - 3) + "." + tmpamt.Substring(tmpamt.Length - 2);
        if (digits > 0 && !tmpamt.Contains(".") && tmpamt.Length > 3)
            tmpamt = tmpamt.Substring(0, tmpamt.Length - digits) + "." + tmpamt.Substring(tmpamt.Length - digits);
        tmpamt = tmpamt.Replace(".100", ".00");
        tmpamt = tmpamt.Replace("..", ".");
        tmpamt = tmpamt.Replace(" ", "");
        tmpamt = tmpamt.Replace("%", "5");
        // A three-zero reading is expanded to "0.00".
        if (tmpamt == "000")
            tmpamt = "0.00";
        return tmpamt;
    }

    /// <summary>
    /// Rewrites patterns from digit-per-box amount fields into a normal amount. Examples: "1,00" →
    /// "1.00", "5100" → "5.00", "25" → "25.00". The EndsWith tests only decide whether to run; the
    /// Replace calls that follow change every occurrence.
    /// </summary>
    public static string FixCurrencyCombs(string val)
    {
        // Fix decimal comb fields with two decimal places at the end
        val = val.Replace(",0.0,", ".00");
        val = val.Replace(",0.0I", ".00");
        val = val.Replace(",00", ".00");
        val = val.Replace(".00.00", ".00");
        val = val.Replace(",00.00", ".00");
        val = val.Replace(".001", ".00");
        val = val.Replace("8001", ".00");
        val = val.Replace(".1001", ".00");
        val = val.Replace("!00", "00");
        val = val.Replace(".100", ".00");
        if (val.EndsWith("11.18"))
            val = val.Replace("11.18", ".00");
        if (val.EndsWith("10.01"))
            val = val.Replace("10.01", ".00");
        if (val.EndsWith("10.1"))
            val = val.Replace("10.1", ".00");
        if (val.EndsWith("0.81"))
            val = val.Replace("0.81", ".00");
        if (val.EndsWith("0.01"))
            val = val.Replace("0.01", ".00");
        if (val.EndsWith(".01"))
            val = val.Replace(".01", ".00");
        if (val.EndsWith("0.1"))
            val = val.Substring(0, val.Length - 2);
        if (val.EndsWith("001"))
            val = val.Substring(0, val.Length - 1);
        if (val.EndsWith(".0"))
            val = val + "0";
        if (val.EndsWith("100"))
            val = val.Substring(0, val.Length - 3) + ".00";
        if (val.Length < 3 && !val.Contains("."))
            val += ".00";
        // A trailing dot or comma is completed with "00" when there is only one dot. Otherwise
        // trailing characters are dropped until the value ends with something else.
        while ((val.EndsWith(".") || val.EndsWith(",")))
        {
            if (val.LastIndexOf(".") == val.IndexOf("."))
                val = val + "00";
            else
                val = val.Substring(0, val.Length - 1);
        }
        if (val.EndsWith(".1"))
            val = val.Substring(0, val.Length - 2);
        if (val.EndsWith("1") && !val.Contains("."))
            val = val.Substring(0, val.Length - 1);
        if (val.StartsWith("."))
            val = val.Substring(1);
        // remove comma from non comb fields
        if (val.Contains(","))
        {
            if (val.Contains("."))
                val = val.Replace(",", "");
            else
                val = val.Replace(",", "");
        }
        return val;
    }

    /// <summary>
    /// Settles which of comma, dot and space is the decimal separator. Parentheses become a leading
    /// minus, so "(5)" → "-5". Example: "1.234,56" → "1,234.56". With decimals 2, "1234,56" →
    /// "1234.56" and "12.3456" → "12.34", truncated rather than rounded. With decimals 0,
    /// "1,234.00" → "1234".
    /// </summary>
    public static string FixDecimalAmbig(string val, int decimals = 0)
    {
        if (!string.IsNullOrEmpty(val))
        {
            val = val.Replace("(", "-");
            val = val.Replace(")", "");
            int c = val.LastIndexOf(',');
            int d = val.IndexOf('.');
            int s = val.LastIndexOf(' ');
            // Spaces become decimal points only when there is no dot after index 0; otherwise
            // spaces are removed.
            if (c <= 0 || d <= 0)
            {
                if (d <= 0 && s > 0)  // for when , is really . and . is really space
                    val = val.Replace(' ', '.');
                else if (s > 0)
                {
                    if (s > c && d <= 0)
                        val = val.Replace(' ', '.');
                    else val = val.Replace(" ", "");
                }
            }
            c = val.LastIndexOf(',');
            d = val.IndexOf('.');

            // Now make sure , is replaced with punctuation
            if (c <= 0)
                c = val.LastIndexOf('.');
            // When the last comma, or the last dot if there is no comma, comes after the first
            // dot, it becomes the decimal point and earlier dots become commas.
            if (c > 0 && c > d)
            {
                if (d > 0 || (d == 0 && c > 0 && c != val.Length - 4))  // can't start with a decimal!
                    val = val.Substring(0, c).Replace(".", ",") + "." + val.Substring(c + 1);
            }
            // Figure out the decimals
            if (decimals > 0)
            {
                d = val.LastIndexOf(".");
                c = val.LastIndexOf(",");
                // The separators are rebuilt from scratch unless the existing dot already fits one
                // of the accepted shapes. Those shapes are a dot at the expected position, a dot
                // four places after the last comma, or a dot with no comma present.
                if (d < 0 || (d != val.Length - decimals && !(c > 0 && d == c + 4) && !(c < 0 && d > 0)))
                {
                    // missing decimal so add it back
                    val = val.Replace(",", "").Replace(".", "");
                    val = val.Substring(0, val.Length - decimals) + "." + val.Substring(val.Length - decimals);
                }
                if (d > 0 && c <= d)
                {
                    // Digits after the point are cut to at most decimals.
                    while (d < val.Length - decimals - 1)
                        val = val.Substring(0, val.Length - 1);
                }
            }
            if (decimals == 0 && c > 0 && d > 0)
            {
                if (c != d)
                {
                    // A trailing zero fraction (from five zeros down to a bare dot) is removed
                    // together with all commas. A non-zero fraction is left unchanged.
                    var decs = ".00000";
                    while (decs.Length > 0)
                    {
                        if (val.EndsWith(decs))
                        {
                            val = val.Substring(0, val.Length - decs.Length).Replace(",", "");
                            decs = "";
                        }
                        else if (decs == ".")
                            decs = "";
                        else
                            decs = decs.Substring(0, decs.Length - 1);
                    }
                }
            }
        }
        return val;
    }

    public static string XmlSerializeToString(this object objectInstance)
    {
        // Serializes using the object's runtime type, and a null object throws. Because
        // StringWriter reports UTF-16, the XML declaration says utf-16.
        XmlSerializer xs = new XmlSerializer(objectInstance.GetType());
        var sb = new StringBuilder();

        using (TextWriter writer = new StringWriter(sb))
        {
            xs.Serialize(writer, objectInstance);
        }

        return sb.ToString();
    }


    public static T XmlDeserializeFromString<T>(string objectData)
    {
        // The cast throws when the XML holds a different type from T.
        return (T)XmlDeserializeFromString(objectData, typeof(T));
    }


    public static object XmlDeserializeFromString(string objectData, Type type)
    {
        var serializer = new XmlSerializer(type);
        object result;

        // DTDs are prohibited, so a document containing one throws, and with no resolver no
        // external resources are loaded; malformed XML makes Deserialize throw.
        using (TextReader reader = new StringReader(objectData))
        using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
        {
            result = serializer.Deserialize(xmlReader);
        }

        return result;
    }
    #endregion
}

}
