/*
 * Round-trips connections and the registration through XML files in a fresh temp folder, sends a
 * verification mail to the SMTP pickup folder, and checks that an unanswered licence request is
 * not accepted. The constructor points both hubs' static file paths at this test's folder, and
 * Dispose deletes the folder. The assembly turns off parallel tests, so those shared static paths
 * are not changed during another test.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using Xunit;

using Cyrenex.Apps.CamlBuilder.Common;
using Cyrenex.Apps.CamlBuilder.Forms;
using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.Tests
{
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder name.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public StoreTests()
        {
            ConnectionHub.FilePath = Path.Combine(this.folder, "Connections.xml");
            RegistrationHub.FilePath = Path.Combine(this.folder, "Registration.xml");
        }

        public void Dispose()
        {
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        [Fact]
        public void ConnectionsReadBackAsTheSiteManagerLeftThem()
        {
            // With no file present, the read gives an empty list.
            Assert.Empty(ConnectionHub.GetConnectionsFromXml<Connection>());
            ConnectionHub.SaveConnectionsToXml(new[]
            {
                new Connection { SiteUrl = "https://example.sharepoint.com/sites/a", UserName = "a@example.com", Password = "pa", SharePointEnvironment = SharePointEnvironment.SharePointOnline },
                new Connection { SiteUrl = "http://localhost/sites/demo", UserName = "jane", Password = "pb", SharePointEnvironment = SharePointEnvironment.SharePointOnPremise }
            });

            var saved = ConnectionHub.GetConnectionsFromXml<Connection>();
            saved[1].UserName = "admin";
            saved.RemoveAt(0);
            // Saving writes the whole edited list, so the removed connection does not come back.
            ConnectionHub.SaveConnectionsToXml(saved);

            var read = Assert.Single(ConnectionHub.GetConnectionsFromXml<Connection>());
            Assert.Equal(new[] { "http://localhost/sites/demo", "admin", "pb", "SharePointOnPremise", "http://localhost" },
                         new[] { read.SiteUrl, read.UserName, read.Password, read.SharePointEnvironment.ToString(), read.RootSiteUrl });
        }

        [Fact]
        public void RegistrationReadsBackWithItsFlagThroughTripleDes()
        {
            // No file reads as null. DecryptTDC on null or on text it did not encrypt returns
            // something other than "true".
            Assert.Null(RegistrationHub.GetRegistrationFromXml<Registration>());
            Assert.NotEqual("true", Util.DecryptTDC(null));
            Assert.NotEqual("true", Util.DecryptTDC("not a TDC value"));

            RegistrationHub.SaveRegistrationToXML(new Registration
            {
                Name = "Jane Doe",
                BusinessEmail = "jane@example.com",
                CompanyName = "Example",
                PhoneNumber = "5550100",
                Country = "Norway",
                RegistrationDate = new DateTime(2026, 12, 14),
                IsRegistered = Util.EncryptTDC("pending"),
                VerificationCode = "123456"
            });

            var read = RegistrationHub.GetRegistrationFromXml<Registration>();
            Assert.Equal(new[] { "Jane Doe", "jane@example.com", "Example", "5550100", "Norway", "123456" },
                         new[] { read.Name, read.BusinessEmail, read.CompanyName, read.PhoneNumber, read.Country, read.VerificationCode });
            Assert.Equal(new DateTime(2026, 12, 14), read.RegistrationDate);
            // IsRegistered is stored in encrypted form; DecryptTDC turns it back into the original
            // text.
            Assert.NotEqual("pending", read.IsRegistered);
            Assert.Equal("pending", Util.DecryptTDC(read.IsRegistered));
        }

        [Fact]
        public void VerificationMailTakesTheCodeToTheAddress()
        {
            // The pickup folder comes from the config's smtp section. It is recreated empty, so
            // the mail is the only file in it.
            var pickup = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).SpecifiedPickupDirectory.PickupDirectoryLocation;
            if (Directory.Exists(pickup))
            {
                Directory.Delete(pickup, true);
            }

            Directory.CreateDirectory(pickup);
            new MailService("jane@example.com", "Jane", "654321").SendVerificationMail();

            var mail = File.ReadAllText(Assert.Single(Directory.GetFiles(pickup)));
            Assert.Contains("To: jane@example.com", mail);
            Assert.Contains("Jane", mail);
            Assert.Contains("654321", mail);
        }

        [Fact]
        public void LicenceRequestIsNotAcceptedWhenNothingAnswers()
        {
            var accepted = false;
            // Record.Exception catches any failure from the call, so accepted stays false whether
            // the post throws or returns false.
            Record.Exception(() => accepted = new LicensingService().PostRegistrationRequest(new LicenseDetails { name = "Jane Doe" }));
            Assert.False(accepted);
        }
    }
}
