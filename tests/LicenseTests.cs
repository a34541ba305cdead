using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using RegisterApps.Licenses;
using Xunit;

namespace QuanoTro.Tests
{
    // Every licence here fails the check: the tests sign nothing and keep no private key.
    public class LicenseTests : IDisposable
    {
        private const string UID = "APP-1";
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder, which Dispose
        /// removes.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"));
        // A public key that can be read, so a check reaches the signature verification.
        private static readonly string publicKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(RSA.Create().ToXmlString(false)));
        // Zero bytes of an RSA-2048 signature's length, which verify against no key.
        private static readonly string wrongSignature = Convert.ToBase64String(new byte[256]);

        public LicenseTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private licenseChecker checkerFor(licencja lic, string key = null)
        {
            // IncludeFields makes the serializer write licencja's public fields. Without it, those
            // fields would be left out of the file.
            File.WriteAllText(Path.Combine(dir, "user.ELKey"), JsonSerializer.Serialize(lic, new JsonSerializerOptions { IncludeFields = true }));
            return new licenseChecker(dir, UID, key ?? publicKey);
        }

        private static licencja lic(string uid = UID, string expires = "2999-12-31", string signature = null)
        {
            // By default only the signature is wrong. The far-off expiry and the matching UID add
            // no flags of their own.
            return new licencja { programUID = uid, expirationDateString = expires, signature = signature ?? wrongSignature, userName = "Jan" };
        }

        private static string daysAgo(int days)
        {
            // This uses the same year-month-day form as expirationDateString.
            return DateTime.Today.AddDays(-days).ToString("yyyy-MM-dd");
        }

        [Fact]
        public void Loading_ReportsEachInitFailure()
        {
            // Nothing has been written to the folder yet.
            Assert.Equal(InitLicenseStatus.FileNotFound, new licenseChecker(dir, UID, publicKey).initStatus);

            var loaded = checkerFor(lic());
            Assert.Equal(InitLicenseStatus.Success, loaded.initStatus);
            Assert.True(loaded.licencja.licenseLoaded);
            Assert.Equal("Jan", loaded.licencja.userName);

            File.WriteAllText(Path.Combine(dir, "user.ELKey"), "{ not json");
            var unreadable = new licenseChecker(dir, UID, publicKey);
            Assert.Equal(InitLicenseStatus.FileReadError, unreadable.initStatus);
            Assert.False(unreadable.licencja.licenseLoaded);

            // Empty, whitespace and null each count as empty, and all three flags are reported
            // together.
            Assert.Equal(InitLicenseStatus.AppDirIsEmpty | InitLicenseStatus.ProgramUIDIsEmpty | InitLicenseStatus.PublicKeyIsEmpty,
                new licenseChecker("", " ", null).initStatus);
            // A folder that does not exist gives UnknownError, not FileNotFound.
            Assert.Equal(InitLicenseStatus.UnknownError, new licenseChecker(Path.Combine(dir, "missing"), UID, publicKey).initStatus);
        }

        [Fact]
        public void Check_WithoutInit_IsNotInitializedAndDemo()
        {
            var checker = new licenseChecker(dir, UID, publicKey);
            Assert.Equal(LicenseCheckStatus.NotInitialized, checker.checkLicense());
            Assert.Equal(ShortLicenseStatus.DEMO, checker.ShortLicenseStatus(checker.checkLicense()));
            Assert.False(checker.IsLicensed);

            var removed = checkerFor(lic());
            // Once the file is gone after loading, the check reports NotInitialized. The result
            // depends on the file still being there.
            File.Delete(Path.Combine(dir, "user.ELKey"));
            Assert.Equal(LicenseCheckStatus.NotInitialized, removed.checkLicense());
        }

        [Fact]
        public void Check_FlagsEveryFaultOfTheLicence()
        {
            var wrongUid = checkerFor(lic(uid: "OTHER"));
            // A fault in the content is reported together with the failed signature.
            // lastCheckLicenseStatus holds the latest result.
            Assert.Equal(LicenseCheckStatus.WrongProgramUID | LicenseCheckStatus.SignatureNotVerified, wrongUid.checkLicense());
            Assert.Equal(wrongUid.lastCheckLicenseStatus, wrongUid.checkLicense());
            Assert.Equal(ShortLicenseStatus.ERROR, wrongUid.ShortLicenseStatus(wrongUid.checkLicense()));

            // Two days past the expiry date the licence counts as expired.
            Assert.Equal(LicenseCheckStatus.Expired | LicenseCheckStatus.SignatureNotVerified, checkerFor(lic(expires: daysAgo(2))).checkLicense());
            // The day after the expiry date is a day of grace.
            Assert.Equal(LicenseCheckStatus.SignatureNotVerified, checkerFor(lic(expires: daysAgo(1))).checkLicense());
            Assert.Equal(LicenseCheckStatus.SignatureNotVerified, checkerFor(lic()).checkLicense());

            // A whitespace signature is flagged as empty and also as not verified.
            var unsigned = checkerFor(lic(signature: " "));
            Assert.Equal(LicenseCheckStatus.SignatureIsEmpty | LicenseCheckStatus.SignatureNotVerified, unsigned.checkLicense());
            Assert.False(unsigned.IsLicensed);

            // A key without its values or a signature that is not base64 makes the verification
            // itself fail. That flag then stands alone.
            Assert.Equal(LicenseCheckStatus.SignatureVerificationError, checkerFor(lic(), Convert.ToBase64String(Encoding.UTF8.GetBytes("<RSAKeyValue/>"))).checkLicense());
            Assert.Equal(LicenseCheckStatus.SignatureVerificationError, checkerFor(lic(signature: "%%")).checkLicense());
        }

        [Fact]
        public void ShortStatus_OnlyExactValuesMapToOkDemoExpired()
        {
            var checker = new licenseChecker(dir, UID, publicKey);
            // Only these exact values map to OK, DEMO and EXPIRED. Any combination of flags maps
            // to ERROR.
            Assert.Equal(ShortLicenseStatus.OK, checker.ShortLicenseStatus(LicenseCheckStatus.Success));
            Assert.Equal(ShortLicenseStatus.DEMO, checker.ShortLicenseStatus(LicenseCheckStatus.None));
            Assert.Equal(ShortLicenseStatus.EXPIRED, checker.ShortLicenseStatus(LicenseCheckStatus.Expired));
            Assert.Equal(ShortLicenseStatus.ERROR, checker.ShortLicenseStatus(LicenseCheckStatus.Expired | LicenseCheckStatus.SignatureNotVerified));
        }

        [Fact]
        public void StatusText_ListsOneLinePerFlag_InEnglishOrPolish()
        {
            var texts = new LicenseStatusToString();
            Assert.Equal("License is valid.", texts.licenseStatusToString(LicenseCheckStatus.Success));
            // No flags give an empty text.
            Assert.Equal("", texts.licenseStatusToString(LicenseCheckStatus.None));
            var both = LicenseCheckStatus.UnknownError | LicenseCheckStatus.WrongProgramUID;
            // The lines come in a fixed order, whatever order the flags were combined in. They are
            // joined by new lines, with none after the last.
            Assert.Equal("License is intended for a different application." + Environment.NewLine + "Unknown license error.",
                texts.licenseStatusToString(both));

            var ui = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // The language follows CurrentUICulture. It is restored so the English checks in
                // other tests still hold.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
                Assert.Equal("Licencja wygasła.", texts.licenseStatusToString(LicenseCheckStatus.Expired));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
            }
        }

        [Fact]
        public void UserData_LeavesOutEmptyFieldsAndAlignsLabels()
        {
            var user = new licencja { userName = "Jan Kowalski", userEmail = "jan@example.com", userTel = "  " };
            // Labels are right-aligned to 12 characters: 8 spaces plus "Name", 7 plus "email". A
            // whitespace-only phone number is left out, and every line ends with a new line.
            Assert.Equal("        Name : Jan Kowalski" + Environment.NewLine + "       email : jan@example.com" + Environment.NewLine,
                new LicenseStatusToString().userDataToString(user));
        }
    }
}
