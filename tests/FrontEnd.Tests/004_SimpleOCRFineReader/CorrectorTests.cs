/*
 * These tests run Corrector.Process once for each field type, showing how misread characters,
 * signs, decimal points and separators are repaired. They also check how Zone clamps its position,
 * counts characters by text type, picks valid characters by data type and autocorrects box and
 * free fields.
 */
using Simple.FileFunctions;
using Simple.OCR.FineReader;
using Simple.OCR.FineReader.Ocr.Language;
using Xunit;

namespace FrontEnd.Tests.OCRFineReader
{
    /// <summary>The repairs of recognised field values (Corrector over Strings) and the rules of a zone that the zone job rests on.</summary>
    public class CorrectorTests
    {
        /// <summary>
        /// A new Corrector is built for every call, so no setting carries over from one case to the
        /// next.
        /// </summary>
        private static string Correct(Corrector.DataType type, string value, bool fixBoxes = false)
        {
            return new Corrector { FieldType = type, FixBoxes = fixBoxes }.Process(value);
        }

        [Fact]
        public void NumbersTakeDigitsForLookalikeLettersAndKeepTheirSign()
        {
            // Here l becomes 1, O becomes 0 and the space is dropped.
            Assert.Equal("120", Correct(Corrector.DataType.Int, "l2 O"));
            // An amount in parentheses comes back with a minus sign.
            Assert.Equal("-45.10", Correct(Corrector.DataType.Currency, "(45.10)"));
            // an amount read without its point gets two decimal places
            Assert.Equal("12.50", Correct(Corrector.DataType.Currency, "$1250"));
        }

        [Fact]
        public void DatesAreRepairedAndWrittenInTheDateFormat()
        {
            // O is read as 0, and the slashes are written as dashes in month-day-year order.
            Assert.Equal("01-15-2020", Correct(Corrector.DataType.Date, "O1/15/2O20"));
            // The single-digit day is padded to 03.
            Assert.Equal("12-03-2024", Correct(Corrector.DataType.Date, "12/3/2024"));
            // a box field that holds only its separators is empty
            Assert.Equal("", Correct(Corrector.DataType.Date, "/ /", true));
        }

        [Fact]
        public void LettersAndCodesTakeLettersForLookalikeDigits()
        {
            // Alpha fields read the digit 0 as the letter O.
            Assert.Equal("JOHN", Correct(Corrector.DataType.Alpha, "J0HN"));
            // In a code field the slash comes back as a dash.
            Assert.Equal("AB-12", Correct(Corrector.DataType.Code, "AB/12"));
            // MaxLength 3 cuts the text down to its first three characters.
            Assert.Equal("ABC", new Corrector { FieldType = Corrector.DataType.Text, MaxLength = 3 }.Process("ABCDEF"));
        }

        [Fact]
        public void ZoneKeepsItsPlaceOnThePageAndCountsCellsOnlyForCellFields()
        {
            // The zero X and the negative Y are both raised to 1, while the width and the cell
            // count are kept.
            var zone = new Zone(0, -5, 200, 40, (int)TextType.Box, 6);
            Assert.Equal(1, zone.Region.X);
            Assert.Equal(1, zone.Region.Y);
            Assert.Equal(200, zone.Region.Width);
            Assert.Equal(6, zone.CharCount);
            // A Comb field counts one character whatever count it is given, and so does a Box
            // field given 0.
            Assert.Equal(1, new Zone(5, 5, 200, 40, (int)TextType.Comb, 6).CharCount);
            Assert.Equal(1, new Zone(5, 5, 200, 40, (int)TextType.Box, 0).CharCount);
        }

        [Fact]
        public void ZoneLimitsTheCharactersToItsDataType()
        {
            Assert.Equal(Strings.Numbers, new Zone(1, 1, 9, 9, 0, 0, (int)OCRDataTypes.Integer).GetValidChars());
            string code = new Zone(1, 1, 9, 9, 0, 0, (int)OCRDataTypes.Alphanumeric).GetValidChars();
            // The Alphanumeric set holds uppercase letters but not lowercase ones.
            Assert.Contains("Q", code);
            Assert.DoesNotContain("q", code);
            Assert.Equal("", new Zone(1, 1, 9, 9, 0, 0, (int)OCRDataTypes.Text).GetValidChars());
        }

        [Fact]
        public void AutocorrectOfABoxFieldDropsAnEmptyBoxRow()
        {
            var boxes = new Zone(1, 1, 9, 9, (int)TextType.Box, 4, (int)OCRDataTypes.DateNumbers, true);
            Assert.Equal("", boxes.AutocorrectField("/ /"));
            var line = new Zone(1, 1, 9, 9, (int)TextType.Free, 0, (int)OCRDataTypes.Integer, true);
            Assert.Equal("1005", line.AutocorrectField("1OO5"));
        }
    }
}
