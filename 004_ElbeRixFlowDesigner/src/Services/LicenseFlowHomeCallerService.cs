namespace ElbeRix.Flow.Designer.Services
{
    /// <summary>
    /// Provides utility functions for license server communication.
    /// </summary>
    public class LicenseFlowHomeCallerService
    {
    }
}
