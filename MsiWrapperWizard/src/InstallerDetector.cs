/*
 * Keeps one shared instance behind a private constructor; it starts Undetected with empty details.
 */
using Microsoft.Win32;

internal sealed class InstallerDetector
{
    private enum InstallerKind
    {
        InnoSetup,
        Nsis,
        Unknown,
        Undetected
    }

    private static InstallerDetector instance;

    private InstallerKind kind = InstallerKind.Undetected;

    private string details = string.Empty;

    private InstallerDetector()
    {
    }
}
