namespace ElbeRix.Flow.Designer.StepConfiguration.User
{
    /// <summary>
    /// The kinds of client an instruction may be unsupported on (see InstructionBase.NonSupportedClients).
    /// </summary>
    public enum ClientTypes
    {
        PhoneTablet,
        Web,
        WindowsCE
    }
}
