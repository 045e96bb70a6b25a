/*
 * Drives the settings link the way its host does, through ISettingsLink, against a server list
 * that the constructor writes as XML into a temporary client folder. The folder's path is stored
 * as AppPath under an HKLM key, so the tests need rights to write that hive. Each test builds a
 * fresh link with one fixed server, room and user, and varies only the password. Dispose removes
 * both the registry key and the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using ImportContentverse;
using Microsoft.Win32;
using Simple.Settings.Import;
using Xunit;

namespace FrontEnd.Tests.ImportContentverse
{
    /// <summary>
    /// 005's plug-in as its host uses it, against the ManagedJClient stand-in's server data in a
    /// client folder of the test's own (AppPath in HKLM as an installed client writes it).
    /// </summary>
    public class SettingsLinkTests : IDisposable
    {
        /// <summary>
        /// The registry key whose AppPath value points the link at this test's own folder.
        /// </summary>
        private const string Key = @"Software\Computhink\Contentverse\GENERAL";
        private readonly string appPath = Path.Combine(Path.GetTempPath(), "cv-" + Guid.NewGuid().ToString("N"));

        public SettingsLinkTests()
        {
            Directory.CreateDirectory(Path.Combine(appPath, "System"));
            // One server with one room, one user and two document types. The first type has two
            // index fields and the second has none, which gives the listing tests their expected
            // values.
            File.WriteAllText(Path.Combine(appPath, "System", "Contentverse.xml"),
                "<servers><server name='127.0.0.1'><room name='Files'><user name='bob' password='pw' />"
                + "<doctype id='5' name='Letter'><index name='Sender' /><index name='Received' /></doctype>"
                + "<doctype id='6' name='Note' /></room></server></servers>");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Key))
            {
                key.SetValue("AppPath", appPath);
            }
        }

        public void Dispose()
        {
            // With false, DeleteSubKeyTree does not throw when the key is already gone, as it is
            // after the test that deletes it itself.
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);
            Directory.Delete(appPath, true);
        }

        private static ISettingsLink Link(string password)
        {
            var link = new SettingsLink();
            ISettingsLink host = link;
            host.ServerID = "127.0.0.1";
            host.DatabaseID = "Files";
            host.UserID = "bob";
            // ToSecureString is called on the concrete class, while every other setting goes
            // through the interface.
            host.Password = link.ToSecureString(password);
            return host;
        }

        [Fact]
        public void A_wrong_password_is_refused()
        {
            // Assert.Throws matches the exact type, so a subclass of Exception would fail this
            // test.
            var error = Assert.Throws<Exception>(() => Link("guess").GetDocTypeList());
            Assert.Equal("Invalid user name or password", error.Message);
        }

        [Fact]
        public void Without_an_installed_client_the_link_is_still_made()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Key, false);

            // Record.Exception returns null when building the link throws nothing.
            Assert.Null(Record.Exception(() => Link("pw")));
        }

        [Fact]
        public void The_document_types_of_the_room_are_listed()
        {
            ISettingsLink link = Link("pw");

            Assert.True(link.GetDocTypeList());

            // The expected order is the order of the doctype elements in the XML.
            Assert.Equal(new[] { "Letter 5", "Note 6" }, link.DocTypes.Select(t => t.TypeName + " " + t.TypeNumber));
        }

        [Theory]
        [InlineData(0, "Letter", "Sender,Received")]
        [InlineData(1, "Note", "")]
        public void The_fields_of_the_selected_type_are_listed(int selected, string type, string fields)
        {
            ISettingsLink link = Link("pw");
            link.GetDocTypeList();
            // Index into DocTypes as just listed: 0 is Letter and 1 is Note.
            link.SelectedType = selected;

            Assert.True(link.GetFieldList());

            Assert.Equal(fields, string.Join(",", link.FieldList.Select(f => f.FieldName)));
            Assert.Equal(type, link.ServerSettings["DocType"]);
        }
    }
}
