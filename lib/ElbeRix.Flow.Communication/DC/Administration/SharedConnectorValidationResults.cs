using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    /// <summary>
    /// Whether a connector configuration was accepted, and why not.
    /// </summary>
    [Serializable]
    public class SharedConnectorValidationResults
    {
        public bool IsValid => this.Errors.Count == 0;

        public List<string> Errors { get; set; } = new List<string>();

        /// <summary>
        /// Issues that do not stop the configuration from being saved.
        /// </summary>
        public List<string> Warnings { get; set; } = new List<string>();
    }
}
