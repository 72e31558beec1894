using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Client
{

    /// <summary>
    /// The link to one Flow server: its name and the repository behind it. Here the server is the
    /// in-memory stand-in FlowServerRepository.
    /// </summary>
    public partial class FlowServerContact
    {
        public FlowServerContact(string installationName, FlowServerRepository repository)
        {
            this.InstallationName = installationName;
            this.Repository = repository;
        }

        public string InstallationName { get; }

        public FlowServerRepository Repository { get; }

        /// <summary>
        /// The address the server is reached at.
        /// </summary>
        public string ServerAddress { get; set; }

        public NcAssemblyVersion NcAssemblyVersion => this.Repository.NcAssemblyVersion;

        public SharedServerInfo ServerInfo => new SharedServerInfo { ServerAddress = this.ServerAddress, NcAssemblyVersion = this.NcAssemblyVersion };

        /// <summary>
        /// The environment's languages; the first is the default.
        /// </summary>
        public IEnumerable<SharedLanguage> Languages
        {
            get
            {
                lock (this.Repository.Languages)
                {
                    return this.Repository.Languages.ToList();
                }
            }
        }

        public IReadOnlyList<string> LanguageCodes => this.Languages.Select(l => l.Code).ToList();

        /// <summary>
        /// Replaces the environment's languages.
        /// </summary>
        public void SetLanguages(IEnumerable<SharedLanguage> languages)
        {
            lock (this.Repository.Languages)
            {
                this.Repository.Languages.Clear();
                this.Repository.Languages.AddRange(languages);
            }
        }
    }
}
