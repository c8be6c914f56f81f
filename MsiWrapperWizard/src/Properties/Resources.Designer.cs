namespace MsiWrapper.Properties
{
    /// <summary>
    ///   The strings of Resources.resx that the command-line dialog reads; ImageResources reads its
    ///   images from the same resources.
    /// </summary>
    internal static class Resources
    {
        static string Get(string name)
        {
            return ImageResources.GetResourceManager().GetString(name, ImageResources.GetResourceCulture());
        }

        internal static string MsiInstallerDocumentUrl => Get(nameof(MsiInstallerDocumentUrl));
        internal static string AdvancedMsiExecCondensedPackageCommand => Get(nameof(AdvancedMsiExecCondensedPackageCommand));
        internal static string AdvancedMsiExecSilentPackageCommand => Get(nameof(AdvancedMsiExecSilentPackageCommand));
        internal static string AdvancedParameterOption => Get(nameof(AdvancedParameterOption));
        internal static string AdvancedTransformOption => Get(nameof(AdvancedTransformOption));
        internal static string TransformFileToken => Get(nameof(TransformFileToken));
        internal static string TransformFileReplacement => Get(nameof(TransformFileReplacement));
        internal static string MsiRelatedTokens => Get(nameof(MsiRelatedTokens));
        internal static string AdvancedTestInstallMessage => Get(nameof(AdvancedTestInstallMessage));
        internal static string AdvancedTestInstallCaption => Get(nameof(AdvancedTestInstallCaption));
        internal static string AdvancedTestUninstallMessage => Get(nameof(AdvancedTestUninstallMessage));
        internal static string AdvancedTestUninstallCaption => Get(nameof(AdvancedTestUninstallCaption));
        internal static string ElevatedVerb => Get(nameof(ElevatedVerb));
        internal static string AdvancedDialogHelpTopic => Get(nameof(AdvancedDialogHelpTopic));
    }
}
