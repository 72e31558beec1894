namespace ElbeRix.Flow.Designer.Model
{
  using System;

  using ElbeRix.Flow.Communication.DC.Administration;
  using ElbeRix.Framework;

  public class DesignerConnectorService
  {
    /// <summary>
    /// Gets or sets the id.
    /// </summary>
    /// <value>
    /// The id.
    /// </value>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    [FriendlyName("Name")]
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance can test remote connection.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance can test remote connection; otherwise, <c>false</c>.
    /// </value>
    [FriendlyName("Remote system")]
    public bool CanTestCredentials { get; set; }

    /// <summary>
    /// Gets or sets the last contact.
    /// </summary>
    /// <value>
    /// The last contact.
    /// </value>
    [FriendlyName("Last contact")]
    public DateTime LastContact { get; set; }

    /// <summary>
    /// Gets or sets the version.
    /// </summary>
    /// <value>
    /// The version.
    /// </value>
    public string Version { get; set; }

    /// <summary>
    /// The argument must not be null; it is read without a check.
    /// </summary>
    public static DesignerConnectorService FromShared(SharedConnectorService connectorService)
    {
      return new DesignerConnectorService
      {
        Version = connectorService.Version,
        DisplayName = connectorService.DisplayName,
        Description = connectorService.Description,
        Id = connectorService.Id,
        CanTestCredentials = connectorService.CanTestCredentials,
        LastContact = connectorService.LastContact,
      };
    }

    /// <summary>
    /// Copies the same six fields as FromShared, so a round trip keeps all of them.
    /// </summary>
    public SharedConnectorService ToShared()
    {
      return new SharedConnectorService()
      {
        Id = this.Id,
        DisplayName = this.DisplayName,
        Version = this.Version,
        Description = this.Description,
        LastContact = this.LastContact,
        CanTestCredentials = this.CanTestCredentials,
      };
    }
  }
}
