// Przestrzeń nazw importowana przez licenseCheckerHelper.cs i licenseStatusToString.cs; pliki
// licencji nie używają z niej żadnego typu, więc musi tylko istnieć w kompilacji.
namespace ValdatiaControls.Dialogs
{
}
