using System;
using System.Collections.Generic;

namespace ElbeRix.Flow.Communication.DC.Administration.Branding
{

    /// <summary>
    /// A colour theme of the clients: the colours workflows choose from by index, and the header,
    /// button and banner colours.
    /// </summary>
    [Serializable]
    public class SharedTheme
    {
        /// <summary>
        /// The theme used while the server names no active one.
        /// </summary>
        public static SharedTheme DefaultTheme => new SharedTheme
        {
            Identifier = Guid.Empty,
            Name = "Default",
            IsDefault = true,
            ColorHexCodes = new List<string> { "#2F6DB5", "#3AA57A", "#E0A100", "#D9534F", "#7E57C2", "#607D8B" },
            ColorHexCodeHeader = "#2F6DB5",
            ColorHexCodeButton = "#2F6DB5",
            ColorHexCodeBanner = "#FFFFFF",
        };

        public Guid Identifier { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public bool IsActive { get; set; }

        public List<string> ColorHexCodes { get; set; } = new List<string>();

        public string ColorHexCodeHeader { get; set; }

        public string ColorHexCodeButton { get; set; }

        public string ColorHexCodeBanner { get; set; }
    }
}
