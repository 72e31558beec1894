namespace ElbeRix.Flow.Designer.Dockables
{
    public enum StartEditResult
    {
        /// <summary>
        /// Failure is zero, so an unset result reads as failure.
        /// </summary>
        Failure,
        Unexpected,
        Success,
        InProgress,
        /// <summary>
        /// The user turned down starting to edit; the asking editor closes.
        /// </summary>
        Cancel
    }
}
