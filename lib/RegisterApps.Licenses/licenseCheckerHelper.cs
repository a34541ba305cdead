using ValdatiaControls.Dialogs;
using System;

namespace RegisterApps.Licenses
{
    /// <summary>
    /// Values are bit flags so several init failures can be reported together.
    /// </summary>
    [Flags]
    public enum InitLicenseStatus
    {
        None = 0,
        /// <summary> Success </summary>
        Success = 1 << 0,               
        /// <summary> Plik licencji not found </summary>
        FileNotFound = 1 << 1,          
        /// <summary> File read error </summary>
        FileReadError = 1 << 2,         
        /// <summary> Empty app dir </summary>
        AppDirIsEmpty = 1 << 3,
        /// <summary> Empty program UID </summary>
        ProgramUIDIsEmpty = 1 << 4,
        /// <summary> Empty public key </summary>
        PublicKeyIsEmpty = 1 << 5,
        /// <summary> Unknown init error </summary>
        UnknownError = 1 << 6,

    }

    /// <summary>
    /// Bit flags; checkLicense ORs several into one value, and Success is returned only on its own.
    /// </summary>
    [Flags]
    public enum LicenseCheckStatus
    {

        None = 0,
        /// <summary> Success </summary>
        Success = 1 << 0,
        /// <summary> License system is not initialized </summary>
        NotInitialized = 1 << 1,
        /// <summary> Wrong program UID </summary>
        WrongProgramUID = 1 << 2,
        /// <summary> Wrong expired date in license file </summary>
        WrongExpiredData = 1 << 3,
        /// <summary> Licence expired </summary>
        Expired = 1 << 4,
        /// <summary> Unknown check error </summary>
        UnknownError = 1 << 5,
        /// <summary> Signature is empty </summary>
        SignatureIsEmpty = 1 << 6,
        /// <summary> Przeszła weryfikacja podpisu, ale dane licencji nie spełniają wymagań </summary>
        SignatureVerified_DataMismatch = 1 << 7,

        /// <summary> Nieprzeszła weryfikacja podpisu</summary>
        SignatureNotVerified = 1 << 8,
        /// <summary> Błąd podczas weryfikacji podpisu </summary>
        SignatureVerificationError = 1 << 9
    }

    /// <summary>
    /// One summary value taken from ShortLicenseStatus(); not a flag set.
    /// </summary>
    public enum ShortLicenseStatus
    {
        OK,
        DEMO,
        EXPIRED,
        ERROR

    }










}
