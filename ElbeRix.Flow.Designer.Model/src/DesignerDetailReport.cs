namespace ElbeRix.Flow.Designer.Model
{
  using System.Collections.Generic;

  using ElbeRix.Framework;

  /// <summary>
  /// Base class for report definitions; each subclass returns its own filter list.
  /// </summary>
  public abstract class DesignerDetailReport
  {
    /// <summary>
    /// The name is also the label shown as "Report Name".
    /// </summary>
    public DesignerDetailReport(string name)
    {
      this.Name = name;
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    [FriendlyName("Report Name")]
    public string Name { get; set; }

    /// <summary>
    /// Gets the filters.
    /// </summary>
    /// <returns>all filter fields</returns>
    public abstract List<ReportFilter> GetFilters();
  }
}
