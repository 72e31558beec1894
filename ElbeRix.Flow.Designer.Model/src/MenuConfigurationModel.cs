/*
 * Wraps the admin session's menu configuration session for the designer. It reads, reloads and
 * saves menu configurations by passing each call straight through to that session. It also builds
 * a MenuContentModel from the same admin session.
 */
using ElbeRix.Flow.Communication.DC.MenuConfiguration;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Client.Admin;
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.Model
{
    public class MenuConfigurationModel
    {
        private readonly IAdminSession session;
        private readonly MenuConfigurationSession menuSession;

        public MenuContentModel MenuContentModel { get; }

        public MenuConfigurationModel(
            IAdminSession session)
        {
            this.session = session;
            // The menu session is fetched once here and reused by every later call.
            this.menuSession = this.session.MenuConfigurationSession;

            this.MenuContentModel = new MenuContentModel(
                this.session);
        }

        /// <summary>
        /// Reads through to the menu session on each access; this class holds no list of its own.
        /// </summary>
        public List<SharedFlowMenuConfiguration> MenuConfigurations
        {
            get 
            {
                return this.menuSession.MenuConfigurations;
            }
        }

        /// <summary>
        /// silentFailure defaults to false and is passed on unchanged; how failures are handled is
        /// decided by the menu session.
        /// </summary>
        public void ReloadMenuConfigurations(bool silentFailure = false)
        {
            this.menuSession.ReloadMenuConfigurations(
                silentFailure);
        }

        /// <summary>
        /// Returns the menu session's save result unchanged.
        /// </summary>
        public bool SaveMenuConfiguration(
            SharedFlowMenuConfiguration currentMenuConfigutation)
        {
            return this.menuSession.SaveConfiguration(
                currentMenuConfigutation);
        }
    }
}
