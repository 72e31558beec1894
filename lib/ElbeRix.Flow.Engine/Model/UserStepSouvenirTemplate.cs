namespace ElbeRix.Flow.Engine.Model
{
    /// <summary>
    /// What a user step leaves behind for the user once done; the compiler gives none yet.
    /// </summary>
    public class UserStepSouvenirTemplate
    {
    }
}
