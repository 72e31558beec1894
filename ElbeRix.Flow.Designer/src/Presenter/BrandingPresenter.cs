/*
 * Wraps the admin branding session's logo and theme calls in thread-pool tasks for the designer,
 * and announces theme changes through a message handler for shared themes. The constructor
 * registers the presenter with the current session handler, which supplies the session through
 * ProvideSession and clears it through SessionEnded. Each task reads AdminSession when it runs, so
 * a session must have been provided by then. Theme saves, deletions and activations publish their
 * message before the server call starts.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using ElbeRix.Framework.DependencyInjection;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Client.Admin;


namespace ElbeRix.Flow.Designer.Presenter
{

    public class BrandingPresenter : ISessionDependentObject
    {
        public SharedTheme ActiveTheme { get; private set; }
        private AdminSession AdminSession { get; set; }
        private IMessageHandler<SharedTheme> MessageHandler { get; set; }

        public BrandingPresenter()
        {
            // Registering here lets the session handler call ProvideSession and SessionEnded on
            // this instance later.
            SessionHandler.Current.RegisterSessionDependentObject(this);

            MessageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<SharedTheme>>();
            // The presenter starts with the default theme, and ReloadActiveTheme sets it back to
            // that same default.
            ActiveTheme = SharedTheme.DefaultTheme;
        }

        #region async methods

        public Task<bool?> SaveLogo(SharedLogo sharedLogo)
        {
            return Task.Run(() => AdminSession.BrandingSession.SaveLogo(sharedLogo));
        }

        public Task<SharedLogo> GetLogo()
        {
            return Task.Run(() => AdminSession.BrandingSession.GetLogo());
        }

        public Task<bool> GetLogoContent(Action<Stream> logoContentAction)
        {
            return Task.Run(() => AdminSession.BrandingSession.GetLogoContent(logoContentAction));
        }

        public Task<bool?> DeleteLogo(Guid identifier)
        {
            return Task.Run(() => AdminSession.BrandingSession.DeleteLogo(identifier));
        }

        public Task<List<SharedTheme>> GetThemes()
        {
            return Task.Run(() => AdminSession.BrandingSession.GetThemes());
        }

        public Task<bool?> SaveTheme(SharedTheme sharedTheme, bool isNew)
        {
            // isNew chooses Create over Change for subscribers, and the message goes out whatever
            // the save later returns.
            Message<SharedTheme> message = new Message<SharedTheme>(sharedTheme, isNew ? MessageChangeType.Create : MessageChangeType.Change);
            MessageHandler.Publish(message);

            return Task.Run(() => AdminSession.BrandingSession.SaveTheme(sharedTheme));
        }

        public Task<bool?> DeleteTheme(SharedTheme sharedTheme)
        {
            Message<SharedTheme> message = new Message<SharedTheme>(sharedTheme, MessageChangeType.Delete);
            MessageHandler.Publish(message);

            return Task.Run(() => AdminSession.BrandingSession.DeleteTheme(sharedTheme.Identifier));
        }

        public Task<bool?> ActivateTheme(SharedTheme theme)
        {
            // The flag is set on the caller's instance before publishing, so subscribers see the
            // theme as active.
            theme.IsActive = true;
            Message<SharedTheme> message = new Message<SharedTheme>(theme, MessageChangeType.Change);
            MessageHandler.Publish(message);

            return Task.Run(() => AdminSession.BrandingSession.ActivateTheme(theme.Identifier));
        }

        public async Task ReloadActiveTheme()
        {
            ActiveTheme = SharedTheme.DefaultTheme;
        }

        #endregion

        #region session dependent object impl.

        public void ProvideSession(AdminSession adminSession)
        {
            AdminSession = adminSession;
        }

        public void SessionEnded(bool hard)
        {
            // Tasks that run after this and before the next ProvideSession find no session.
            AdminSession = null;
        }

        public bool TryUnloadSessionDependencies()
        {
            // Always reports that unloading can proceed, and nothing is released here.
            return true;
        }

        #endregion
    }
}
