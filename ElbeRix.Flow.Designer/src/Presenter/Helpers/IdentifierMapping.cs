/*
 * Pairs an old object and version identifier with new ones; every property stays Guid.Empty until
 * set.
 */
namespace ElbeRix.Flow.Designer.Presenter.Helpers
{
    #region Using Directives

    using System;

    #endregion

    public class IdentifierMapping
    {
        #region Public Properties

        public Guid OldObject { get; set; }

        public Guid OldVersion { get; set; }

        public Guid NewObject { get; set; }

        public Guid NewVersion { get; set; }

        #endregion
    }
}
