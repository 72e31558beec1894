/*
 * Serializable reference that names an arrow by its string identifier.
 */
using System;

namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    [Serializable]
    public class ArrowReference
    {
        public string ArrowId { get; set; }
    }
}
