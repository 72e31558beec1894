/*
 * Holds editable details of a custom connector: display name, assembly locations and dependency
 * paths, plus an IsNew flag.
 */
namespace ElbeRix.Flow.Designer.Model
{
  using System.Collections.Generic;

  using ElbeRix.Framework;

  public class CustomConnectorDetailsModel
  {
    public bool IsNew { get; set; }

    public string Species { get; set; }

    [FriendlyName("Display name")]
    public string DisplayName { get; set; }

    [FriendlyName("Output assembly name")]
    public string AssemblyName { get; set; }

    [FriendlyName("Assembly")]
    public string AssemblyPath { get; set; }

    /// <summary>
    /// Starts null: nothing here creates this list.
    /// </summary>
    [FriendlyName("Dependencies")]
    public List<string> DependenciesPaths { get; set; }
  }
}
