namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{
    /// <summary>
    /// The named entries of a package's application meta data: each property's name is the key,
    /// its friendly name the label the entry is shown under.
    /// </summary>
    public class SharedApplicationPackageMetaDataConsts
    {
        [SharedFriendlyName("Customer process")]
        public string CustomerProcess { get; set; }

        [SharedFriendlyName("Business segment")]
        public string ProcessBusinessSegment { get; set; }

        [SharedFriendlyName("Package owner")]
        public string PackageOwner { get; set; }
    }
}
