/*
 * Keeps the environment's themes and its single logo in the repository. Theme reads and changes
 * lock the repository's theme list, and reads hand back copies of it. The logo is one repository
 * value that is read and replaced without a lock. The bool? results follow one pattern: null for
 * an unknown identifier, false for null input or a refused change, and true when the change is
 * done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElbeRix.Flow.Communication.DC.Administration.Branding;

namespace ElbeRix.Flow.Client.Admin
{

    /// <summary>
    /// The environment's themes and logo.
    /// </summary>
    public class BrandingSession
    {
        private readonly FlowServerRepository repository;

        public BrandingSession(FlowServerRepository repository)
        {
            this.repository = repository;
        }

        public List<SharedTheme> GetThemes()
        {
            lock (this.repository.Themes)
            {
                // The copy holds the repository's own theme objects, so a later ActivateTheme
                // changes IsActive on themes already returned.
                return this.repository.Themes.ToList();
            }
        }

        /// <summary>
        /// The active theme, or the default theme when none is active.
        /// </summary>
        public SharedTheme GetActiveTheme()
        {
            // Takes the first active theme in list order. DefaultTheme is used when no theme is
            // active, including when the list is empty.
            return this.GetThemes().FirstOrDefault(t => t.IsActive) ?? SharedTheme.DefaultTheme;
        }

        public bool? SaveTheme(SharedTheme theme)
        {
            if (theme == null)
            {
                return false;
            }

            // An empty identifier counts as new. The theme gets a fresh Guid, written into the
            // caller's object before it is stored.
            if (theme.Identifier == Guid.Empty)
            {
                theme.Identifier = Guid.NewGuid();
            }

            lock (this.repository.Themes)
            {
                // Removing any theme with the same identifier before adding makes this an insert
                // or a replace and keeps identifiers unique. A replaced theme moves to the end of
                // the list.
                this.repository.Themes.RemoveAll(t => t.Identifier == theme.Identifier);
                this.repository.Themes.Add(theme);
            }

            return true;
        }

        /// <summary>
        /// Removes the theme; the default theme and the active one stay.
        /// </summary>
        public bool? DeleteTheme(Guid identifier)
        {
            lock (this.repository.Themes)
            {
                var theme = this.repository.Themes.FirstOrDefault(t => t.Identifier == identifier);
                if (theme == null)
                {
                    return null;
                }

                // Gives false rather than null, so callers can tell a protected theme from an
                // unknown one.
                if (theme.IsDefault || theme.IsActive)
                {
                    return false;
                }

                this.repository.Themes.Remove(theme);
                return true;
            }
        }

        /// <summary>
        /// Makes the theme the only active one.
        /// </summary>
        public bool? ActivateTheme(Guid identifier)
        {
            lock (this.repository.Themes)
            {
                // Checked before the loop, so an unknown identifier leaves every theme's IsActive
                // as it was.
                if (this.repository.Themes.All(t => t.Identifier != identifier))
                {
                    return null;
                }

                foreach (var theme in this.repository.Themes)
                {
                    // Sets true on the match and false on every other theme, so afterwards only
                    // the theme with this identifier is active.
                    theme.IsActive = theme.Identifier == identifier;
                }

                return true;
            }
        }

        public SharedLogo GetLogo()
        {
            return this.repository.Logo;
        }

        /// <summary>
        /// Stores the logo and its content.
        /// </summary>
        public bool? SaveLogo(SharedLogo logo)
        {
            if (logo == null)
            {
                return false;
            }

            if (logo.Identifier == Guid.Empty)
            {
                logo.Identifier = Guid.NewGuid();
            }

            // Replaces whatever logo was stored, whatever its identifier.
            this.repository.Logo = logo;
            return true;
        }

        /// <summary>
        /// Hands the logo's content to the action; false when there is no logo.
        /// </summary>
        public bool GetLogoContent(Action<Stream> logoContentAction)
        {
            var content = this.repository.Logo?.Data;
            if (content == null)
            {
                return false;
            }

            // The stream reads the stored array directly, without a copy, and is not writable. It
            // is disposed when the action returns, so the action must finish reading before then.
            using (var stream = new MemoryStream(content, false))
            {
                logoContentAction(stream);
            }

            return true;
        }

        public bool? DeleteLogo(Guid identifier)
        {
            // Also null when no logo is stored: Logo?.Identifier is then null, which never equals
            // a Guid, not even Guid.Empty.
            if (this.repository.Logo?.Identifier != identifier)
            {
                return null;
            }

            this.repository.Logo = null;
            return true;
        }
    }
}
