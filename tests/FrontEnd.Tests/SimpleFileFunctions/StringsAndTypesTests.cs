/*
 * Pins down, with fixed inputs and literal expected results, how the Simple.FileFunctions helpers
 * convert loosely typed values, repair strings, match file types and masks, split paths and expand
 * folder placeholders. Each test calls the static helpers directly or as string extensions. Only
 * the mask test touches the disk, and it uses a throwaway temp folder that it deletes afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Simple.FileFunctions;
using Xunit;

namespace FrontEnd.Tests.SimpleFileFunctions
{
    /// <summary>The conversions, repairs and file-type rules 002, 004 and 008 rest on.</summary>
    public class StringsAndTypesTests
    {
        [Theory]
        // 002 reads registry values through CInt/CBool/CStr: numbers as text, doubles truncated, junk gives the default
        [InlineData("12", 0, 12)]
        [InlineData("12.9", 0, 12)]
        [InlineData("abc", -1, -1)]
        [InlineData("", 7, 7)]
        public void CInt_reads_registry_text(string value, int fallback, int expected)
        {
            // The cast to object selects the object overload. A decimal string is cut toward zero,
            // so "12.9" gives 12, and unparseable or empty text returns the fallback unchanged.
            Assert.Equal(expected, Strings.CInt((object)value, fallback));
        }

        [Fact]
        public void CBool_CStr_CDate_read_job_and_registry_values()
        {
            Assert.True(Strings.CBool("True"));
            Assert.True(Strings.CBool("1"));
            // Any nonzero number counts as true, as "2" shows, while other words such as "yes",
            // and null, give false.
            Assert.True(Strings.CBool("2"));
            Assert.False(Strings.CBool("0"));
            Assert.False(Strings.CBool("yes"));
            Assert.False(Strings.CBool((object)null));
            Assert.Equal(string.Empty, Strings.CStr(null));
            Assert.Equal(new DateTime(2024, 5, 1, 13, 30, 0), Strings.CDate("2024-05-01 13:30:00"));
        }

        [Fact]
        public void TrimChars_and_RemovePassword_take_a_marker_that_is_not_closed()
        {
            // 006 strips OCR text through TrimChars and logs connection strings without their password
            var strip = Task.Run(() => Strings.TrimChars("50%", "%"));
            // TrimChars runs on a worker thread with a ten-second wait, so a call that never
            // returns on an unclosed marker fails the test instead of hanging the run.
            Assert.True(strip.Wait(10000));
            Assert.Equal("50", strip.Result);
            // The Password segment is dropped through to the end of the string, and the parts
            // before it are kept with their separators.
            Assert.Equal("Server=db;", Strings.RemovePassword("Server=db;Password=secret"));
        }

        [Fact]
        public void NumberPart_and_ReplaceAscii_repair_names_and_page_breaks()
        {
            // 008 numbers scans from the trailing digits; 004 expands a page-break setting
            Assert.Equal(12, Strings.NumberPart("scan0012"));
            Assert.Equal(-1, Strings.NumberPart("scan"));
            // Both a named token, %TAB%, and a decimal character code, %44% for a comma, are
            // expanded.
            Assert.Equal("a\tb,c", Strings.ReplaceAscii("a%TAB%b%44%c"));
            Assert.Equal("abc", Strings.OneWord("a b\r\nc"));
        }

        /// <summary>
        /// Matching ignores case, and the type list may be split by commas or semicolons.
        /// </summary>
        [Theory]
        [InlineData("/jobs/Invoices.sic", "sic,xml,tmp", true)]
        [InlineData(@"C:\jobs\INVOICES.XML", "sic,xml,tmp", true)]
        [InlineData("/jobs/readme.txt", "sic,xml,tmp", false)]
        [InlineData("/in/scan.tiff", "tif", true)]
        [InlineData("/in/scan.png", "jpg;png", true)]
        [InlineData("pdf", "pdf", true)]
        public void IsInType_matches_extension_lists(string file, string types, bool expected)
        {
            // A tif entry also accepts a .tiff file, and a bare extension with no dot is matched
            // as the file itself.
            Assert.Equal(expected, FileTypes.IsInType(file, types));
        }

        [Fact]
        public void IsInMask_lists_the_folder_through_wildcard_masks()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ff-mask-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "page1.TIF"), "x");
                // The file must exist in the folder and match at least one mask, and the
                // upper-case TIF still matches *.tif.
                Assert.True(FileTypes.IsInMask("page1.TIF", folder, "*.pdf;*.tif"));
                Assert.False(FileTypes.IsInMask("page1.TIF", folder, "*.pdf;*.doc"));
                // A name that fits the mask but has no file in the folder is rejected.
                Assert.False(FileTypes.IsInMask("missing.tif", folder, "*.tif"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Paths_of_jobs_on_Linux_are_full_paths_and_split()
        {
            Assert.True(Files.IsFullPath("/srv/jobs/Invoices.sic"));
            Assert.True(@"C:\jobs\Invoices.sic".IsFullPath());
            Assert.False(Files.IsFullPath("Invoices.sic"));
            // The temp path ends in a directory separator, so a folder path with no file name is
            // not treated as full.
            Assert.False(Files.IsFullPath(Path.GetTempPath()));
            Assert.Equal("a.pdf", Files.GetFileName("/srv/out/a.pdf"));
            Assert.Equal("/srv/out", Files.GetFileFolder("/srv/out/a.pdf"));
            Assert.Equal("/srv/out/a.txt", "/srv/out/a.pdf".SetType("txt"));
        }

        [Fact]
        public void ReplaceDefaultSpecialFolders_puts_the_job_folder_in()
        {
            // 002 reads a job's input and output folders through it
            Assert.Equal(Path.Combine("/srv/jobs", "in"), Folders.ReplaceDefaultSpecialFolders(Path.Combine("%CONFIGFILEFOLDER%", "in"), "/srv/jobs/Invoices.sic"));
            // An unknown %NAME% placeholder is left in the text as it was rather than removed.
            Assert.Equal("%NO_SUCH_NAME_X%/in", Folders.ReplaceDefaultSpecialFolders("%NO_SUCH_NAME_X%/in", "/srv/jobs/Invoices.sic"));
        }
    }
}
