/*
 * Checks three pieces of the shared library: SCSLog errors reach the file attached to Diag at the
 * set level, an EncryptionUtility string decrypts back to its plain text, and two captions load
 * from the library's embedded resources. The class joins the "Diag" collection because Diag is
 * process-wide. Dispose detaches Diag, restores level Error and deletes the temp log.
 */
using System;
using System.IO;
using System.Resources;
using Simple.FileFunctions;
using EncryptionUtility = SimpleCoverSheetShared.EncryptionUtility;
using SimpleCoverSheetShared.Log;
using Xunit;

namespace FrontEnd.Tests.CoverSheetShared
{
    [Collection("Diag")]
    public class SharedTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "scs-" + Guid.NewGuid().ToString("N") + ".log");

        public void Dispose()
        {
            Diag.Detach();
            Diag.Level = DiagLevel.Error;
            if (File.Exists(file)) File.Delete(file);
        }

        [Fact]
        public void Errors_of_the_designer_reach_the_diagnostic_log()
        {
            // 007's ExceptionProcessor hands exceptions to SCSLog.WriteError
            Diag.Level = DiagLevel.Warning;
            // At level Warning the error is written and the info line is filtered out, as the two
            // asserts below check.
            Diag.Attach(file);
            SCSLog.WriteError(new InvalidOperationException("no table"));
            SCSLog.WriteInfo("below the level");
            string text = File.ReadAllText(file);
            Assert.Contains("no table", text);
            Assert.DoesNotContain("below the level", text);
        }

        [Fact]
        public void A_connection_password_round_trips_through_the_saved_form()
        {
            // 007's CDataSourceConnection keeps the password encrypted in its XML
            string saved = new EncryptionUtility().Encrypt("s3cret pwd");
            // The saved form differs from the plain text. A second, fresh instance decrypts it, so
            // no per-instance state is needed to read it back.
            Assert.NotEqual("s3cret pwd", saved);
            Assert.Equal("s3cret pwd", new EncryptionUtility().Decrypt(saved));
        }

        [Fact]
        public void Message_box_captions_come_from_the_shared_resources()
        {
            // The base name is the resource's full name inside the assembly that holds SCSLog.
            var resources = new ResourceManager("SimpleCoverSheetShared.Localization.SharedLocalizer", typeof(SCSLog).Assembly);
            Assert.Equal("SimpleCoverSheet", resources.GetString("ApplicationCaption"));
            Assert.Equal("unable to write to {0}", resources.GetString("Common_UnableToWriteToLog"));
        }
    }
}
