/*
 * Loads a JSON license file from an application directory and decides whether it is valid for one
 * program, reporting the outcome as bit flags. The constructor picks an *.ELKey file, deserializes
 * it into a licencja and records setup problems in initStatus. checkLicense refuses to run unless
 * that status is exactly Success. It then compares the program UID and expiry, and
 * verifyLicenseSignature rebuilds a newline-joined text from the license fields with
 * getStringToSign and checks it against the stored RSA SHA-256 signature using the supplied public
 * key. ShortLicenseStatus collapses a flag value into four coarse states.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace RegisterApps.Licenses
{
    /// <summary>
    /// Holds the deserialized license. The data sits in public fields, which is why the serializer
    /// options include fields. Every value except licenseLoaded, oldKeyType_IsSuperKey and
    /// signature feeds the signed text.
    /// </summary>
    public class licencja
    { 
        /// <summary>
        /// The licenseChecker constructor sets this to true after a successful read, overriding any
        /// value in the file. checkLicense treats false as not initialized.
        /// </summary>
        public bool licenseLoaded = false;
        public string licenseUID = "";
        public int licenseType;
        /// <summary>
        /// Reads and writes the expiry as a yyyy-MM-dd string. A value that does not parse exactly
        /// is ignored, and the previous date stays, which for a fresh object is DateTime.MinValue.
        /// </summary>
        public string expirationDateString
        {
            get
            {
                return _dataWygasniecia.ToString("yyyy-MM-dd");
            }
            set
            {
                DateTime parsedDate;
                if (DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                {
                    _dataWygasniecia = parsedDate;
                }
            }
        }
        /// <summary>
        /// Same pattern as the expiry property, but with a time part. The getter's output is what
        /// gets signed, so a value that fails to parse on load is signed as the default date.
        /// </summary>
        public string issueDateString
        {
            get
            {
                return _dataWystawienia.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                DateTime parsedDate;
                if (DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                {
                    _dataWystawienia = parsedDate;
                }

            }
        }
        public int licenseNumbers = 1;
        private DateTime _dataWygasniecia;
        private DateTime _dataWystawienia;
        public bool oldKeyType_IsSuperKey = false;
        public string programName = "";
        public string programUID = "";
        public string userName = "";
        public string userAddress1= "";
        public string userAddress2 = "";
        public string userNIP = "";
        public string userEmail = "";
        public string userTel = "";
        /// <summary>
        /// Base64 RSA signature over the text built by getStringToSign. If it is blank,
        /// checkLicense stops with SignatureIsEmpty.
        /// </summary>
        public string signature = "";
        public string comments = "";

    }

    public class licenseChecker
    {

        private readonly string publicKey;
        private readonly string programUID;
        /// <summary>
        /// IncludeFields is required because licencja keeps its data in public fields; without it
        /// those fields would stay at their defaults after loading.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true
        };

        private readonly string appDir;
        private readonly string licenseFile;

        /// <summary>
        /// Flag set filled in by the constructor. Only the exact value Success, reached after a
        /// file has been read and parsed, lets checkLicense proceed.
        /// </summary>
        public InitLicenseStatus initStatus = InitLicenseStatus.None;

        private enum verifyLicense
        {
            SignatureInvalid,
            SignatureValid,
            SignatureError
        }

        /// <summary>
        /// Runs a full check on every read, including file access and RSA verification, so each
        /// read also updates lastCheckLicenseStatus.
        /// </summary>
        public bool IsLicensed
        {
            get
            {
                return checkLicense() == LicenseCheckStatus.Success;
            }
        }
        /// <summary>
        /// Uses equality rather than flag tests, so only single-flag values map to DEMO or EXPIRED.
        /// Any combination, such as Expired together with a signature flag, falls through to ERROR.
        /// </summary>
        public ShortLicenseStatus ShortLicenseStatus(LicenseCheckStatus licenseStatus)
        {
            if (licenseStatus == LicenseCheckStatus.Success)
            {
                return Licenses.ShortLicenseStatus.OK;
            } else if ((licenseStatus == LicenseCheckStatus.NotInitialized) || (licenseStatus == LicenseCheckStatus.None))
                return Licenses.ShortLicenseStatus.DEMO;
            else if (licenseStatus == LicenseCheckStatus.Expired)
                return Licenses.ShortLicenseStatus.EXPIRED;
            return Licenses.ShortLicenseStatus.ERROR;
        }

        public licencja licencja = new licencja();
        /// <summary>
        /// Result of the latest checkLicense call. On a successful check the method returns Success
        /// without storing it, so this field keeps None.
        /// </summary>
        public LicenseCheckStatus lastCheckLicenseStatus = LicenseCheckStatus.None;



        /// <summary>
        /// Validation flags are collected first. If any of them is set, the directory is not
        /// searched and licenseFile stays empty.
        /// </summary>
        public licenseChecker(string appDir, string programUID, string publicKey)
        {
            try
            {

            this.publicKey = publicKey;
            this.programUID = programUID;

            this.appDir = appDir ?? "";

            if (string.IsNullOrWhiteSpace(programUID))
                initStatus |= InitLicenseStatus.ProgramUIDIsEmpty;
            if (string.IsNullOrWhiteSpace(publicKey))
                initStatus |= InitLicenseStatus.PublicKeyIsEmpty;

            if (string.IsNullOrEmpty(appDir))
                initStatus |= InitLicenseStatus.AppDirIsEmpty;

            if (initStatus != InitLicenseStatus.None)
            {
                this.licenseFile = "";
                return;
            }
            // Only the top directory is searched, and whichever file GetFiles lists first is used.
            // With several key files, the choice follows the file system's listing order.
            string[] licFiles = Directory.GetFiles(this.appDir, "*.ELKey", SearchOption.TopDirectoryOnly);
            string json = "";
            if (licFiles.Length > 0)
            {
                this.licenseFile = licFiles[0];
                try
                {
                    json = File.ReadAllText(licenseFile);
                    // A JSON literal null deserializes to null, which is replaced here by an empty
                    // license so later reads never meet a null object.
                    this.licencja = JsonSerializer.Deserialize<licencja>(json, JsonOptions) ?? new licencja();
                    this.licencja.licenseLoaded = true;
                    // Assigned rather than OR-ed because reaching this line means no flag was set
                    // earlier.
                    initStatus = InitLicenseStatus.Success;
                }
                catch (Exception ex)
                {
                    this.licencja = new licencja();
                    initStatus |= InitLicenseStatus.FileReadError;
                }

            }
            else
            {
                this.licenseFile = "";
                initStatus |= InitLicenseStatus.FileNotFound;
            }
            }
            catch (Exception e)
            {
                // Reached on failures such as a missing or inaccessible directory in GetFiles. The
                // fields are reassigned so the object ends up in a not-initialized state with an
                // empty license.
                this.publicKey = publicKey;
                this.programUID = programUID;

                this.appDir = appDir ?? "";

                this.licenseFile = "";
                this.licencja = new licencja();

                initStatus |= InitLicenseStatus.UnknownError;

            }

        }

        /// <summary>
        /// Builds a flag set. Data problems are collected first, and a valid signature yields
        /// Success only if none were found; otherwise all collected flags are returned together.
        /// </summary>
        public LicenseCheckStatus checkLicense()
        {
            if (initStatus != InitLicenseStatus.Success)
            {
                lastCheckLicenseStatus= LicenseCheckStatus.NotInitialized;
                return lastCheckLicenseStatus;
            }

            lastCheckLicenseStatus = LicenseCheckStatus.None;


            try
            {
                // Repeats the setup checks and requires the file to still exist, so removing the
                // key after start-up makes later checks return NotInitialized.
                if (!licencja.licenseLoaded || string.IsNullOrEmpty(licenseFile) || string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(programUID) || !File.Exists(licenseFile))
                {
                    lastCheckLicenseStatus = LicenseCheckStatus.NotInitialized;
                    return lastCheckLicenseStatus;
                }
                if ((string.Equals(licencja.programUID, programUID, StringComparison.Ordinal) == false))
                {
                    lastCheckLicenseStatus |= LicenseCheckStatus.WrongProgramUID;
                }

                // The exact string compared here marks a license with no expiry, and the date
                // checks are skipped.
                if (licencja.expirationDateString != "2999-12-31")
                {
                    if (!DateTime.TryParseExact(licencja.expirationDateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out  DateTime parsedDate))
                    {
                        lastCheckLicenseStatus |=  LicenseCheckStatus.WrongExpiredData;
                    }
                    // The added day acts as a grace period: a license ending on day D still passes
                    // on D+1 and is reported as expired from D+2.
                    if (parsedDate.Date.AddDays(1) < DateTime.Today)
                    {
                        // licencja wygasła
                        lastCheckLicenseStatus |= LicenseCheckStatus.Expired;
                    }


                }

                // Returns early without attempting verification, keeping any flags already
                // collected.
                if (string.IsNullOrWhiteSpace(licencja.signature))
                {
                    lastCheckLicenseStatus |= LicenseCheckStatus.SignatureIsEmpty | LicenseCheckStatus.SignatureNotVerified;
                    return lastCheckLicenseStatus;
                }

                switch (verifyLicenseSignature())
                {
                    case verifyLicense.SignatureValid:
                        // Example: a valid signature with a different program UID gives
                        // WrongProgramUID | SignatureVerified_DataMismatch.
                        if(lastCheckLicenseStatus == LicenseCheckStatus.None)
                            return LicenseCheckStatus.Success;
                        else
                            lastCheckLicenseStatus |= LicenseCheckStatus.SignatureVerified_DataMismatch;
                        break;
                    case verifyLicense.SignatureInvalid:
                        lastCheckLicenseStatus |= LicenseCheckStatus.SignatureNotVerified;
                        break;
                    case verifyLicense.SignatureError:
                        lastCheckLicenseStatus |= LicenseCheckStatus.SignatureVerificationError;
                        break;

                }

                return lastCheckLicenseStatus;
            }
            catch (Exception ex)
            {
                lastCheckLicenseStatus |= LicenseCheckStatus.UnknownError;
                return lastCheckLicenseStatus;
            }
        }

        /// <summary>
        /// Any exception, such as malformed Base64 in the key or signature, or XML that the RSA
        /// import rejects, is reported as SignatureError rather than SignatureInvalid.
        /// </summary>
        private verifyLicense verifyLicenseSignature()
        {
            try
            {
                // 1) Reconstruct the signed string (must match issuer)
                string dataToVerify = getStringToSign(licencja);

                // 2) Public key is Base64-encoded XML → decode it
                string xml = Encoding.UTF8.GetString(Convert.FromBase64String(publicKey));

                // 3) Import RSA public key
                using var rsa = RSA.Create();
                rsa.FromXmlString(xml);

                // 4) Verify signature
                bool ok = rsa.VerifyData(
                    Encoding.UTF8.GetBytes(dataToVerify),
                    Convert.FromBase64String(licencja.signature),
                    HashAlgorithmName.SHA256,
                    RSASignaturePadding.Pkcs1
                );

                return ok ? verifyLicense.SignatureValid : verifyLicense.SignatureInvalid;
            }
            catch (Exception ex)
            {
                return verifyLicense.SignatureError;
            }
        }
        /// <summary>
        /// The order and formatting must match the issuer byte for byte. licenseType appears twice,
        /// once raw and once through fixString, and both dates come from their formatting getters.
        /// </summary>
        private string getStringToSign(licencja l)
        {
            return string.Join("\n",
                            l.licenseType,
                            fixString(l.programName),
                            fixString(l.programUID),
                            fixString(l.licenseUID),
                            fixString(l.licenseNumbers.ToString()),
                            fixString(l.licenseType.ToString()),
                            fixString(l.userName),
                            fixString(l.userAddress1),
                            fixString(l.userAddress2),
                            fixString(l.userNIP),
                            fixString(l.userEmail),
                            fixString(l.userTel),
                            fixString(l.expirationDateString),
                            fixString(l.issueDateString),
                            fixString(l.comments)
                        );


        }
        /// <summary>
        /// Normalizes each field so that multi-line values cannot shift the newline separators; for
        /// example "a\r\nb " becomes "a\nb ", then "a b ", then "a b" after Trim.
        /// </summary>
        private static string fixString(string s)
        {
            return (s ?? "")
                            .Replace("\r", "")
                            .Replace("\n", " ")
                            .Trim();
        }
    }
}
