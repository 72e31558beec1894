using System;
using System.Collections.Generic;
using ElbeRix.Framework.Diagnostic;

namespace ElbeRix.Flow.Client
{
    /// <summary>
    /// Makes calls on a server; a failure whose message the translations know reaches the caller
    /// as a user message in the translated text, with the server's failure inside.
    /// </summary>
    public class ServerErrorTranslationBus<TServer>
    {
        private readonly TServer server;
        private readonly IReadOnlyDictionary<string, string> translations;

        public ServerErrorTranslationBus(TServer server, IReadOnlyDictionary<string, string> translations)
        {
            this.server = server;
            this.translations = translations ?? new Dictionary<string, string>();
        }

        public void Call(Action<TServer, TimeMeasurement> call, TimeMeasurement measurement)
        {
            try
            {
                call(server, measurement);
            }
            catch (Exception ex) when (ex.Message != null && translations.ContainsKey(ex.Message))
            {
                throw new FlowClientUserMessageException(translations[ex.Message], ex);
            }
        }
    }
}
