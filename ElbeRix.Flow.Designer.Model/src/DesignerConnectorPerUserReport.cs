/*
 * Connector-per-user report definition: each bool property is a report column that is switched on
 * by default, and GetFilters supplies two filters.
 */
namespace ElbeRix.Flow.Designer.Model
{
  using System.Collections.Generic;

  using ElbeRix.Framework;

  public class DesignerConnectorPerUserReport : DesignerDetailReport
  {
    private List<ReportFilter> Filters;
    
    public bool ID { get; set; } = true;
    
    [FriendlyName("User ID")]
    public bool UserID { get; set; } = true;
    
    [FriendlyName("Full Name")]
    public bool FullName { get; set; } = true;
    
    [FriendlyName("Connector Name")]
    public bool ConnectorName { get; set; } = true;
    
    [FriendlyName("Connector User Name")]
    public bool ConnectorUserName { get; set; } = true;

    public DesignerConnectorPerUserReport(string name) : base(name)
    {
    }
    
    /// <summary>
    /// Builds the list on the first call and caches it in Filters, so later calls return the same
    /// list and any values set on its filters persist between calls.
    /// </summary>
    public override List<ReportFilter> GetFilters()
    {
      return this.Filters ??
             (this.Filters = new List<ReportFilter>
                               {
                                   new ReportFilter("Active Users",    false, ReportFilterEnum.ACTIVE),
                                   new ReportFilter("Connector Name (Contains)", "", ReportFilterEnum.NAME)
                               });
    }
  }
}
