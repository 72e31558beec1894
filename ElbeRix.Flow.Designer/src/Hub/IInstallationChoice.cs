/*
 * Reads and stores which installation to use: Trunk, QA, Stage or Live.
 */
namespace ElbeRix.Flow.Designer.Hub
{
    public interface IInstallationChoice
    {
        Installation Read();
        void Write(Installation installation);
    }

    public enum Installation
    {
        Trunk,
        QA,
        Stage,
        Live
    }
}
