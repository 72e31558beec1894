using System;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

namespace ElbeRix.Flow.Communication.DC.Extensions
{

    public static partial class SharedFlowServerObjectExtensions
    {
        /// <summary>
        /// The user editing the object when that is someone other than the given login; else null.
        /// </summary>
        public static string LockedByOtherUserOrNull(this SharedFlowServerObject serverObject, string login)
        {
            var editor = serverObject.CurrentEditor;
            return string.IsNullOrEmpty(editor) || string.Equals(editor, login, StringComparison.InvariantCultureIgnoreCase) ? null : editor;
        }
    }
}
