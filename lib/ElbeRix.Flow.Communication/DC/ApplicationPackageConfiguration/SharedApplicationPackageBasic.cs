using System;

namespace ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration
{

    /// <summary>
    /// The basic settings of an application package: its name and the folder that holds it.
    /// </summary>
    [Serializable]
    public class SharedApplicationPackageBasic
    {
        public Guid Identifier { get; set; }

        public Guid FolderIdentifier { get; set; }

        public string Name { get; set; }

        public SharedApplicationPackageMetaData MetaData { get; set; }

        /// <summary>
        /// Whether the package is locked against changes.
        /// </summary>
        public bool Locked { get; set; }

        private int backgroundColorIndex;
        private string imageString;

        /// <summary>
        /// Raised with this package on every set of BackgroundColorIndex.
        /// </summary>
        [field: NonSerialized]
        public event Action<object> BackroundColorIndexChanged;

        /// <summary>
        /// Raised with this package on every set of ImageString.
        /// </summary>
        [field: NonSerialized]
        public event Action<object> ImageStringChanged;

        /// <summary>
        /// Index of the package's colour in the active theme.
        /// </summary>
        public int BackgroundColorIndex
        {
            get { return backgroundColorIndex; }
            set
            {
                backgroundColorIndex = value;
                BackroundColorIndexChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// The icon string of the package's icon.
        /// </summary>
        public string ImageString
        {
            get { return imageString; }
            set
            {
                imageString = value;
                ImageStringChanged?.Invoke(this);
            }
        }
    }
}
