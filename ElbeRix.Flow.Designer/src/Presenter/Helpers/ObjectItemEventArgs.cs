/*
 * Event data that names an object by identifier and name; these start as Guid.Empty and null.
 */
namespace ElbeRix.Flow.Designer.Presenter.Helpers
{
    #region Using Directives

    using System;

    #endregion

    public class ObjectItemEventArgs : EventArgs
    {
        #region Public Properties

        public Guid ObjectIdentifier { get; set; }

        public string Name { get; set; }

        #endregion
    }
}
