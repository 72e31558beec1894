namespace ElbeRix.Flow.Designer.Model
{
  using System;
  using System.Collections.Generic;

  using ElbeRix.Flow.Communication.DC;
  using ElbeRix.Flow.Communication.DC.Administration;
  using ElbeRix.Framework;

  /// <summary>
  /// A connector configuration
  /// </summary>
  public class DesignerConnectorConfiguration
  {
    /// <summary>
    /// Gets or sets the unique id (not serialized)
    /// </summary>
    /// <value>
    /// The unique Id.
    /// </value>
    public Guid? Id { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; set; }

    [FriendlyName("Type")]
    public string Species { get; set; }

    [FriendlyName("Connector service")]
    public string ConnectorServiceName { get; set; }

    public Guid? ConnectorService { get; set; }

    /// <summary>
    /// True only when a connector service id is set and is not Guid.Empty; both null and empty mean
    /// no service.
    /// </summary>
    public bool IsConnectorService
    {
      get
      {
        return this.ConnectorService != null
               && this.ConnectorService != Guid.Empty;
      }

    }

    /// <summary>
    /// Get or sets if it requires authentication
    /// </summary>
    public bool RequiresAuthentication { get; set; }

    /// <summary>
    /// Gets or sets the configuration.
    /// </summary>
    /// <value>
    /// The configuration.
    /// </value>
    public Dictionary<string, string> Configuration { get; set; }

    #region [ client authentication ]

    /// <summary>
    /// Gets or sets the client authentication definition
    /// </summary>
    public Dictionary<string, string> ClientAuthDefinition { get; set; }

    /// <summary>
    /// Gets or sets which client authentication type it is
    /// </summary>
    public SharedClientAuthDefinitionType ClientAuthDefinitionType { get; set; }

    #endregion [ client authentication ]

    public DesignerConnectorConfiguration()
    {
      // Starts with an empty dictionary, so the copy in ToShared has a non-null source on a new
      // instance.
      this.Configuration = new Dictionary<string, string>();
    }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return this.Name;
    }

    /// <summary>
    /// Converts to the server object configuration.
    /// </summary>
    /// <param name="sharedConnectorConfiguration">Server config object.</param>
    /// <returns>
    /// Designer config object
    /// </returns>
    public static DesignerConnectorConfiguration FromShared(SharedConnectorConfiguration sharedConnectorConfiguration)
    {
      // A null input gives a blank configuration instead of an exception.
      if (sharedConnectorConfiguration == null)
      {
        return new DesignerConnectorConfiguration();
      }

      DesignerConnectorConfiguration designerConnectorConfig =
        new DesignerConnectorConfiguration
        {
          Name = sharedConnectorConfiguration.Name,
          Id = sharedConnectorConfiguration.Id,
          ConnectorServiceName = sharedConnectorConfiguration.ConnectorServiceName,
          Configuration = new Dictionary<string, string>(sharedConnectorConfiguration.Configuration),
          ConnectorService = sharedConnectorConfiguration.ConnectorService,
          RequiresAuthentication = sharedConnectorConfiguration.RequiresAuthentication,
          Species = sharedConnectorConfiguration.Species,
          ClientAuthDefinitionType = sharedConnectorConfiguration.ClientAuthDefinitionType,
          ClientAuthDefinition = sharedConnectorConfiguration.ClientAuthDefinition != null
                                   ? new Dictionary<string, string>(sharedConnectorConfiguration.ClientAuthDefinition)
                                   : new Dictionary<string, string>(),
        };

      return designerConnectorConfig;
    }

    /// <summary>
    /// Converts to the server object configuration (for saving)
    /// </summary>
    /// <returns>Server object configuration</returns>
    public SharedConnectorConfiguration ToShared()
    {
      return new SharedConnectorConfiguration
      {
        Id = this.Id,
        RequiresAuthentication = this.RequiresAuthentication,
        Species = this.Species,
        ConnectorService = this.ConnectorService,
        Configuration = new Dictionary<string, string>(this.Configuration),
        ConnectorServiceName = this.ConnectorServiceName,
        Name = this.Name,
        ClientAuthDefinitionType = this.ClientAuthDefinitionType,
        ClientAuthDefinition = this.ClientAuthDefinition != null
                                 ? new Dictionary<string, string>(this.ClientAuthDefinition)
                                 : new Dictionary<string, string>(),
      };
    }
  }
}
