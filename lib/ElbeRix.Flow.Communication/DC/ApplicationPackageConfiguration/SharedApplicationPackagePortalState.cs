namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{
    /// <summary>
    /// Whether a package's portal tabs can be edited: only in None. The other states say why not.
    /// </summary>
    public enum SharedApplicationPackagePortalState
    {
        None,

        /// <summary>
        /// The package is not known to the server.
        /// </summary>
        ApplicationPackageIsMissing,

        /// <summary>
        /// The server has no portal, so there are no tabs to pick.
        /// </summary>
        PortalIsMissing,
    }
}
