/*
 * Raised by AppEditorPresenter.Save when the branch update gets HTTP 404, meaning the app is no
 * longer on the server.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    [Serializable]
    public class ApplicationRemovedException : Exception
    {
        public ApplicationRemovedException()
        {
        }

        protected ApplicationRemovedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
