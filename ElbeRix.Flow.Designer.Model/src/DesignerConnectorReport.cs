/*
 * Connector report definition with name and type columns enabled by default and no filters.
 */
namespace ElbeRix.Flow.Designer.Model
{
  using System.Collections.Generic;

  using ElbeRix.Framework;

  public class DesignerConnectorReport : DesignerDetailReport
  {
    private List<ReportFilter> Filters;
    
    [FriendlyName("Name")]
    public bool ConnectorName { get; set; } = true;
    public bool Type { get; set; } = true;

    public DesignerConnectorReport(string name) : base(name)
    {
    }

    /// <summary>
    /// Caches an empty list on the first call, so every later call returns that same list.
    /// </summary>
    public override List<ReportFilter> GetFilters()
    {
      return this.Filters ?? (this.Filters = new List<ReportFilter>());
    }
  }
}
