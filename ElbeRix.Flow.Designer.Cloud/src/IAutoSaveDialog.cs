/*
 * Asks the user whether an autosaved copy should be used instead of another saved version.
 */
using System;

namespace ElbeRix.Flow.Designer.Cloud
{
    public interface IAutoSaveDialog
    {
        bool UserChoosesAutoSavedOverNewer(DateTimeOffset autosaveTime, DateTimeOffset latestSaveTime, string latestSaveUser);
        bool UserChoosesAutoSavedOverOlder(DateTimeOffset autosaveTime);
    }
}
