using System;

namespace ElbeRix.Flow.Engine.Runtime.UI.Grid
{
    /// <summary>
    /// A read-only cell whose text is worked out when it is read; null when it cannot be computed.
    /// </summary>
    public class ComputedCell : GridCell
    {
        private readonly Func<string> compute;

        public ComputedCell(Func<string> compute)
        {
            this.compute = compute;
            IsEditable = false;
        }

        public string ValueOrNull => compute?.Invoke();
    }
}
