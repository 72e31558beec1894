namespace ElbeRix.Coding.FeatureFlags
{
    /// <summary>
    /// The switchable features of the Flow products.
    /// </summary>
    public enum FlowFeature
    {
        ApplicationPackage,
        ApplicationPackageLocking,
        ApplicationPackages,
        Branding,
        BreakpointService,
        BusinessApplications,
        CalendarBlurbsActivationTemporaryDisabled,
        Cloud,
        ColorOnGridCell,
        DataGridResize,
        DataGridSelectionMode,
        EditInTaskEditor,
        EditTaskFromWorkflowStudio,
        FormStepEditButton,
        FreezeTaskEditing,
        GridItemStyle,
        HelpRequests,
        ImageSize,
        ListSelectionV2,
        NewDesigner,
        OpenIDConnect,
        Reports,
        ScriptApp,
        ScriptEditing,
        Server,
        Task_ReadOnly,
        TasksCancelStepExitBehavior,
        VerbSubtask,
        XpandableTaskEditorTaskGroup
    }
}
