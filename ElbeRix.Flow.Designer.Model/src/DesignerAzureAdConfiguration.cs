using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Framework;

namespace ElbeRix.Flow.Designer.Model
{
  /// <summary>
  /// Azure sync source; the schedule settings come from the base class.
  /// </summary>
  public class DesignerAzureAdConfiguration : DesignerSyncSourceBase
  {
    #region Properties

    /// <summary>
    /// Gets or sets the tenant
    /// </summary>
    /// <value>The tenant</value>
    [FriendlyName("Azure Tenant")]
    [System.ComponentModel.Category("Azure Configuration")]
    public string Tenant { get; set; }

    /// <summary>
    /// Gets or sets the Application Id
    /// </summary>
    /// <value>The application id</value>
    [FriendlyName("App Id")]
    [System.ComponentModel.Category("Azure Configuration")]
    public string ApplicationId { get; set; }

    /// <summary>
    /// Gets or sets the Application Secret
    /// </summary>
    /// <value>The application secret</value>
    [FriendlyName("App Secret")]
    [System.ComponentModel.Category("Azure Configuration")]
    public string ApplicationSecret { get; set; }

    /// <summary>
    /// Gets or sets the client id
    /// </summary>
    /// <value>The client id</value>
    [FriendlyName("Client Id")]
    [System.ComponentModel.Category("Azure Configuration")]
    public string ClientId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether [include domain].
    /// </summary>
    /// <value><c>true</c> if [include domain]; otherwise, <c>false</c>.</value>
    [FriendlyName("Include Domain")]
    [System.ComponentModel.Category("Azure Configuration")]
    public bool IncludeDomain { get; set; }

    #endregion

    public DesignerAzureAdConfiguration(int syncHour, int syncMinute, string lastSynchronization, bool scheduleSync)
      : base(syncHour, syncMinute, lastSynchronization, scheduleSync)
    {
    }

    /// <summary>
    /// Argument order differs from this class's constructor: the schedule flag comes first here.
    /// </summary>
    public SharedAdAzureConfig ToSharedAdAzureConfig()
    {
      return new SharedAdAzureConfig(ScheduleSync, SyncHour, SyncMinute, LastSynchronization)
      {
        Tenant = Tenant,
        ApplicationId = ApplicationId,
        ApplicationSecret = ApplicationSecret,
        ClientId = ClientId,
        IncludeDomain = IncludeDomain
      };
    }

    /// <summary>
    /// Converts a the Graph Db config.
    /// </summary>
    /// <param name="serverConfig">DB config.</param>
    /// <returns>State as file sync object</returns>
    public static DesignerAzureAdConfiguration FromSharedAdAzureConfig(SharedAdAzureConfig serverConfig)
    {
      // Keep this field list matching ToSharedAdAzureConfig so that a load followed by a save
      // keeps every value.
      return new DesignerAzureAdConfiguration(serverConfig.SyncHour, serverConfig.SyncMinute, serverConfig.LastSynchronization, serverConfig.ScheduleSync)
      {
        Tenant = serverConfig.Tenant,
        ApplicationId = serverConfig.ApplicationId,
        ApplicationSecret = serverConfig.ApplicationSecret,
        ClientId = serverConfig.ClientId,
        IncludeDomain = serverConfig.IncludeDomain
      };
    }
  }
}
