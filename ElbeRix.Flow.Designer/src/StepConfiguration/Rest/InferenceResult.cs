namespace ElbeRix.Flow.Designer.StepConfiguration.Rest
{
    /// <summary>
    /// Whether a type inferred for a REST call's response was fully inferred (see InferenceCompletenessVisitor).
    /// </summary>
    internal enum InferenceResult
    {
        Complete,
        Incomplete
    }
}
