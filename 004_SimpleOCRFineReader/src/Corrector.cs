/*
 * Cleans one recognized field value according to FieldType and the option fields, and returns the
 * corrected string. Process first notes whether the raw text looked negative, optionally blanks
 * input that is all separators or runs RemoveNonAlpha, then applies a chain of Strings helpers
 * chosen by type, ending with CheckMinValidChars. After that, shared steps apply Depunctuate,
 * MinLength, MaxLength trimming and the minus sign for numeric types. The options are plain public
 * fields read on every call, so set them before calling Process.
 */
using Simple.FileFunctions;
using System;

namespace Simple.OCR.FineReader
{
    using static Strings;
    public class Corrector
    {
        public enum DataType
        {
            Text,
            Alpha,
            Date,
            DateWords,
            DateTime,
            Int,
            Currency,
            Decimal,
            Code
        }

        public bool OneLine = true;
        public bool OneWord = true;
        public bool DateWords = true;
        public bool RemovePunctuation;
        public bool RemoveGarbage = true;
        public string Country = "US";
        public bool KeepCurrencyCode;
        public string ReplaceChars = "";
        public int MinLength = 1;
        public int MaxLength;
        public bool NoFutureDates = true;
        /// <summary>
        /// Years before the current one still accepted when RecentDatesOnly is set; with 1 and a
        /// current year Y, a parsed year below Y-1 is moved to Y.
        /// </summary>
        public int MaxPast = 1;
        public int DecimalPlaces = 0;
        public bool FixBoxes = false;
        public bool FixCombs = false;
        public bool RecentDatesOnly = false;
        public int MinValidChars;

        public DateTime MinDate = DateTime.Now.AddYears(-150);
        public DateTime MaxDate = DateTime.Now.AddYears(150);
        public string DateFormat = "MM-dd-yyyy";
        public DataType FieldType;
        bool testing = false;
        public string Process(string s)
        {
            // When testing is set, the input comes back untouched and every option is bypassed.
            if (testing) return s;
            if (string.IsNullOrEmpty(s)) return string.Empty;
            try
            {
            // The sign is taken from the raw input before any cleanup can strip it: parentheses
            // round the whole value, or a hyphen anywhere, so "(12.50)" and "12-50" both count. It
            // is applied only at the end, and only to Currency, Decimal and Int.
            bool negative = ((s.StartsWith("(") && s.EndsWith(")")) || s.Contains("-"));
            int strLen = s.Length;
            if (FixBoxes && AllSeparators(s)) return string.Empty;
                // RemoveNonAlpha is skipped when FixBoxes is on, so the FixBoxes paths below see
                // the text without it.
                if (RemoveGarbage && !FixBoxes)
                {
                        s = RemoveNonAlpha(s);
                }
                switch (FieldType)
            {
                case DataType.Text:
                        if (OneLine) s = Strings.OneLine(s);
                    if (OneWord) s = Strings.OneWord(s);
                        s = CheckMinValidChars(s, @"[^a-zA-Z0-9\s,.\-/]", MinValidChars);
                    break;
                case DataType.Alpha:
                        s = NumberLetters(s);
                    if (OneLine) s = Strings.OneLine(s);
                    if (OneWord) s = Strings.OneWord(s);
                        s = CheckMinValidChars(s, @"[^a-zA-Z\s]", MinValidChars);
                        break;
                case DataType.DateWords:
                        s = FixDateWords(s, Country);
                        s = RemoveTime(s);
                        s = CheckMinValidChars(s, @"[^a-zA-Z0-9\s,.\-/]", MinValidChars);
                    break;
                case DataType.Date:
                        if (!string.IsNullOrWhiteSpace(s))
                    {
                        s = FixDate(s, FixBoxes);
                        s = RemoveTime(s);
                        DateTime dt;
                        if (DateTime.TryParse(s, out dt))
                        {
                            if (NoFutureDates)
                            {
                                // A year after the current one is pulled back. If the raw input
                                // was shorter than 10 characters and the year is less than 100
                                // ahead, it loses a century unless RecentDatesOnly is set: with
                                // current year Y, a parse of Y+5 becomes Y-95. Otherwise the year
                                // becomes Y and the month and day are kept. A 29 February landing
                                // on a non-leap year throws, and the outer catch returns s as it
                                // stood.
                                if (dt.Year > DateTime.Now.Year)
                                {
                                    if (strLen < 10)
                                    {
                                        if (dt.Year < DateTime.Now.Year + 100
                                            && !RecentDatesOnly)
                                            dt = new DateTime(dt.Year - 100, dt.Month, dt.Day);
                                        else
                                            dt = new DateTime(DateTime.Now.Year, dt.Month, dt.Day);
                                    }
                                    else
                                        dt = new DateTime(DateTime.Now.Year, dt.Month, dt.Day);
                                }
                            }
                            if (RecentDatesOnly)
                                if (dt.Year < DateTime.Now.Year - MaxPast)
                                    dt = new DateTime(DateTime.Now.Year, dt.Month, dt.Day);
                            s = dt.ToString(DateFormat);
                        }
                    }
                        // This runs whether or not the date parsed, so unparsed text is checked
                        // too; only this branch passes OneLine as a fourth argument.
                        s = CheckMinValidChars(s, @"[^0-9]", MinValidChars, OneLine);
                        if (AllSeparators(s)) return string.Empty;
                        break;
                case DataType.Int:
                        s = Strings.OneWord(s);
                    s = LetterNumbers(s);
                    s = RemoveNonNumber(s);
                        s = CheckMinValidChars(s, @"[^0-9]", MinValidChars);
                        break;
                case DataType.Decimal:
                        s = Strings.OneWord(s);
                        s = LetterNumbers(s);
                        s = FixDecimal(s, DecimalPlaces);
                        s = RemoveNonNumber(s);
                        s = CheckMinValidChars(s, @"[^0-9\.]", MinValidChars);
                        break;
                case DataType.Currency:
                        if (!KeepCurrencyCode)
                            s = RemoveChars(s, @"[₠$%¢£¥]");
                        // With no point present, a separator is inferred in order: spaces after
                        // trimming, then apostrophe and colon, then a caret only if there is still
                        // none. A doubled point made by these replacements is collapsed.
                        if (!s.Contains("."))
                        {
                            s = s.Trim().Replace(" ", ".");
                            if (!s.Contains("."))
                            {
                                s = s.Replace("'", ".");
                                s = s.Replace(":", ".");
                                if (!s.Contains("."))
                                    s = s.Replace("^", ".");
                                s = s.Replace("..", ".");
                            }
                        }
                        else
                            s = Strings.OneWord(s);
                        if (FixBoxes)
                        {
                            // With FixBoxes, a trailing "^0" is read as two zeros.
                            if (s.EndsWith("^0"))
                                s = s.Substring(0, s.Length - 2) + "00";
                        }
                        if (!KeepCurrencyCode)
                        {
                            s = s.Replace("USD", "");
                            s = s.Replace("SGD", "");
                            s = s.Replace("5G0", "");
                            s = s.Replace("US$", "");
                            s = s.Replace("EUR", "");
                            s = s.Replace("GBP", "");
                            s = s.Replace("()", "");
                            s = LetterNumbers(s);
                            s = RemoveNonNumber(s, true);
                        }
                        if (FixBoxes)
                            s = FixCurrencyCombs(s);
                        s = s.Replace(",.", ".");
                        s = s.Replace(".,", ".");
                        s = s.Replace("..", ".");
                        s = FixDecimalAmbig(s, 2);
                        bool hadDecimals = s.Contains(".");
                        // This writes the field itself, so after one Currency value every later
                        // call on this instance, of any type, sees 2 instead of 0.
                        if (DecimalPlaces == 0) DecimalPlaces = 2;
                        if (!hadDecimals)
                        {
                            // Without a point, the last DecimalPlaces digits become the fraction,
                            // so "12345" with 2 gives "123.45". A comma exactly four from the end
                            // is instead taken as a thousands group, so "1,234" becomes
                            // "1,234.00". A string no longer than DecimalPlaces is left as it is.
                            if (s.Length < 4 || s.LastIndexOf(',') != s.Length - 4)
                            {
                                if (s.Length > DecimalPlaces)
                                    s = s.Substring(0, s.Length - DecimalPlaces) + "." + s.Substring(s.Length - DecimalPlaces);
                            }
                            else
                            {
                                s += ".";
                                for (int i = 1; i <= DecimalPlaces; i++)
                                    s += "0";
                            }
                        }
                        s = CheckMinValidChars(s, @"[^0-9,.\-]", MinValidChars);
                        break;
                case DataType.Code:
                        s = Strings.OneWord(s);
                    s = s.Replace("/", "-");
                    if (RemovePunctuation)
                    {
                            s = RemoveNonAlphaNumeric(s);
                            s = CheckMinValidChars(s, @"[^A-Za-z0-9]", MinValidChars);
                    }
                    else
                    {
                            s = RemoveNonAlpha(s);
                            s = CheckMinValidChars(s, @"[^a-zA-Z0-9\s,.\-/]", MinValidChars);
                    }
                    break;
            }
            if (RemovePunctuation)
                s = Depunctuate(s);
            // The default MinLength of 1 only empties an already empty result; a higher value
            // blanks any shorter value.
            if (s.Length < MinLength) s = "";
            if (MaxLength > 0)
                if (s.Length > MaxLength) 
                {
                    if (FixBoxes)
                    {
                        // With FixBoxes, an overlong value is first trimmed of these edge
                        // characters in array order. Each one is checked once at the start and
                        // once at the end, and trimming stops as soon as the length equals
                        // MaxLength.
                        char[] punc = new char[] { '|', ':', ';', '(', ')', '[', ']', '{', '}', 'I', 'l', '1', 'L', 'J' };
                        foreach (char c in punc)
                        {
                            if (s.StartsWith(c.ToString()))
                                s = s.Substring(1);
                            if (s.EndsWith(c.ToString()) && s.Length > MaxLength)
                                s = s.Substring(0, s.Length - 1);
                            if (s.Length == MaxLength) break;
                        }
                    }
                    // Only Text, Alpha and Int are cut hard to MaxLength; other types can stay
                    // longer.
                    if (FieldType == DataType.Text || FieldType == DataType.Alpha || FieldType == DataType.Int)
                    { 
                        s = s.Substring(0, MaxLength); 
                     }
                }
            if (FieldType == DataType.Currency || FieldType == DataType.Decimal || FieldType == DataType.Int)
            {
                if (negative && !s.StartsWith("-"))
                    s = "-" + s;
            }
            }
            catch (Exception)
            {
            }
            // Any exception inside the try is swallowed and s is returned as far as it got, so a
            // failure yields a partly corrected value rather than an exception.
            return s;
        }
    }
}
