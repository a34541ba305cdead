/*
 * Turns license results into display text. licenseStatusToString gives one message for an exact
 * Success and otherwise one line per set LicenseCheckStatus flag. userDataToString lists the
 * licensee's contact fields with right-aligned labels and skips blank ones. Every label and
 * message is fetched through LANG.Lang.translate, with a key plus an English and a Polish text,
 * under the section held in sect.
 */
using ValdatiaControls.Dialogs;
using System;
using System.Text;

namespace RegisterApps.Licenses
{
    public class LicenseStatusToString
    {
        /// <summary>
        /// Section argument shared by every translate call in this class.
        /// </summary>
        public readonly static string sect = "RegisterApps_Licenses";
        /// <summary>
        /// Each flag is tested on its own in a fixed order, so a combined value such as Expired |
        /// SignatureVerified_DataMismatch gives two lines, with the expiry line first. None matches
        /// no flag and yields an empty string.
        /// </summary>
        public string licenseStatusToString(LicenseCheckStatus checkStatus)
        {

            // Exact comparison, so Success combined with another flag does not take this branch.
            if (checkStatus == LicenseCheckStatus.Success)
            {
                return LANG.Lang.translate(sect, "LICENSE_OK", "License is valid.", "Licencja jest poprawna.");
            }

            StringBuilder sb = new StringBuilder();

            if (checkStatus.HasFlag(LicenseCheckStatus.NotInitialized))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "NOT_INITIALIZED", "License system is not initialized.", "System licencji nie został zainicjalizowany."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.WrongProgramUID))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "WRONG_PROGRAM_UID", "License is intended for a different application.", "Licencja jest przeznaczona dla innego programu."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.WrongExpiredData))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "WRONG_EXPIRED_DATE", "Invalid license expiration date.", "Nieprawidłowa data ważności licencji."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.Expired))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "LICENSE_EXPIRED", "License has expired.", "Licencja wygasła."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.SignatureIsEmpty))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "SIGNATURE_EMPTY", "License signature is missing.", "Brak podpisu licencji."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.SignatureVerified_DataMismatch))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "SIGNATURE_OK_DATA_MISMATCH", "Signature is valid but license data does not match requirements.", "Podpis jest poprawny, ale dane licencji nie spełniają wymagań."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.SignatureNotVerified))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "SIGNATURE_INVALID", "License signature is invalid.", "Podpis licencji jest nieprawidłowy."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.SignatureVerificationError))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "SIGNATURE_ERROR", "An error occurred while verifying the license signature.", "Wystąpił błąd podczas weryfikacji podpisu licencji."));
            }

            if (checkStatus.HasFlag(LicenseCheckStatus.UnknownError))
            {
                sb.AppendLine(LANG.Lang.translate(sect, "UNKNOWN_ERROR", "Unknown license error.", "Nieznany błąd licencji."));
            }

            // Trim removes the newline that AppendLine leaves after the last message.
            return sb.ToString().Trim();
        }
        /// <summary>
        /// Skips null or whitespace values, so missing contact details add no line.
        /// </summary>
        private void addLine(StringBuilder sb, string name, string value)
        {
            if (!String.IsNullOrWhiteSpace(value))
            {
                sb.AppendLine(addSpaces(name) + " : " + value);
            }
        }

        private string addSpaces(string name)
        {
            // Pads labels on the left to 12 characters so the colons line up. Longer labels are
            // not cut and push their colon further right.
            return name.PadLeft(12, ' ');
        }

        /// <summary>
        /// Unlike licenseStatusToString, the result is not trimmed and ends with a newline when any
        /// field is present. If all fields are blank, it returns an empty string.
        /// </summary>
        public string userDataToString(licencja lic)
        {
            var sb = new StringBuilder();

            addLine(sb, LANG.Lang.translate(sect, "userName", "Name", "Nazwa"),lic.userName);
            addLine(sb, LANG.Lang.translate(sect, "userAddress1", "Address 1", "Adres 1"), lic.userAddress1);
            addLine(sb, LANG.Lang.translate(sect, "userAddress2", "Address 2", "Adres 2"), lic.userAddress2);
            addLine(sb, LANG.Lang.translate(sect, "userNIP", "NIP", "NIP"), lic.userNIP);
            addLine(sb, LANG.Lang.translate(sect, "userEmail", "email", "email"), lic.userEmail);
            addLine(sb, LANG.Lang.translate(sect, "userTel", "tel.", "tel."), lic.userTel);

            return sb.ToString();
        }
    }
}
