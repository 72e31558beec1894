/*
 * Designer-side LDAP directory settings built on the sync schedule values of
 * DesignerSyncSourceBase, with converters to and from the server's SharedAdLdapConfig.
 * FromSharedAdLdapConfig builds a designer object from a server object, and ToSharedAdLdapConfig
 * builds a new server object for saving, so edits stay on the designer copy until converted back.
 */
namespace ElbeRix.Flow.Designer.Model
{
  using ElbeRix.Flow.Communication.DC.Administration;
  using ElbeRix.Flow.Designer.Model;
  using ElbeRix.Framework;

  public class DesignerAdConfiguration : DesignerSyncSourceBase
  {
    /// <summary>
    /// Only forwards the schedule values; Domain, User and Password are filled by the object
    /// initializers in the converters.
    /// </summary>
    public DesignerAdConfiguration(int syncHour, int syncMinute, string lastSynchronization, bool scheduleSync)
      : base(syncHour, syncMinute, lastSynchronization, scheduleSync)
    {
    }

    [FriendlyName("Domain")]
    [System.ComponentModel.Category("LDAP Configuration")]
    public string Domain { get; set; }

    [FriendlyName("User")]
    [System.ComponentModel.Category("LDAP Configuration")]
    public string User { get; set; }

    [FriendlyName("Password")]
    [System.ComponentModel.Category("LDAP Configuration")]
    public string Password { get; set; }

    #region Converters 

    /// <summary>
    /// Converts to the server object configuration.
    /// </summary>
    /// <param name="serverConfig">Server config object.</param>
    /// <returns>Designer config object</returns>
    public static DesignerAdConfiguration FromSharedAdLdapConfig(SharedAdLdapConfig serverConfig)
    {
      return new DesignerAdConfiguration(serverConfig.SyncHour, serverConfig.SyncMinute, serverConfig.LastSynchronization, serverConfig.ScheduleSync)
      {
        Domain = serverConfig.Domain,
        User = serverConfig.User,
        Password = serverConfig.Password,
      };
    }

    /// <summary>
    /// Converts to the server object configuration (for saving)
    /// </summary>
    /// <returns>Server object configuration</returns>
    public SharedAdLdapConfig ToSharedAdLdapConfig()
    {
      // SharedAdLdapConfig takes ScheduleSync first, while this class's constructor takes it last,
      // so the arguments here follow the server's order.
      return new SharedAdLdapConfig(ScheduleSync, SyncHour, SyncMinute, LastSynchronization)
      {
        Domain = Domain,
        User = User,
        Password = Password
      };
    }

    #endregion
  }
}
