namespace ElbeRix.Flow.Designer.Model
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using ElbeRix.Flow.Client.Admin;
  using ElbeRix.Flow.Communication.DC.WorkflowAdministration;

  /// <summary>
  /// Contains data for ApplicationMetaData editor.
  /// </summary>
  public class ApplicationMetaDataModel
  {
    private readonly IWorkflowAdminSession _workflowAdminSession;
    private readonly ICustomerExtendedInfoProvider _customerExtendedInfoProvider;

    /// <summary>
    /// The func to get the available language codes for the meta data.
    /// </summary>
    private readonly Func<IReadOnlyList<string>> _getLanguageCodes;

    private Guid _objectIdentifier;
    private Guid _versionIdentifier;

    /// <summary>
    /// Initializes a new instance of the <see cref="ApplicationMetaDataModel" /> class.
    /// </summary>
    /// <param name="workflowAdminSession">The session client.</param>
    /// <param name="customerExtendedInfoProvider">The customer extended info provider.</param>
    /// <param name="getLanguageCodes">The func to get the available language codes for the meta data.</param>
    public ApplicationMetaDataModel(IWorkflowAdminSession workflowAdminSession, ICustomerExtendedInfoProvider customerExtendedInfoProvider, Func<IReadOnlyList<string>> getLanguageCodes)
    {
      _workflowAdminSession = workflowAdminSession;
      _customerExtendedInfoProvider = customerExtendedInfoProvider;
      _getLanguageCodes = getLanguageCodes;
      DesignerModel = new DesignerMetaDataModel();
    }

    /// <summary>
    /// Gets the model.
    /// </summary>
    public DesignerMetaDataModel DesignerModel { get; }

    /// <summary>
    /// Gets the language codes for the meta data.
    /// </summary>
    /// <returns>The language codes.</returns>
    public IEnumerable<string> GetLanguageCodes()
    {
      return _getLanguageCodes();
    }

    /// <summary>
    /// Gets the export meta data information.
    /// </summary>
    /// <param name="environmentOrigin">The environment origin.</param>
    /// <param name="flowVersion">The flow version.</param>
    /// <param name="workflowVersion">The workflow version.</param>
    /// <returns>
    /// The export meta data information.
    /// </returns>
    public static IEnumerable<KeyValuePair<string, string>> GetExportMetaDataInformation(string environmentOrigin, string flowVersion, string workflowVersion)
    {
      // The key names are fixed strings; renaming one changes the export meta data.
      yield return new KeyValuePair<string, string>("EnvironmentOrigin", environmentOrigin);
      yield return new KeyValuePair<string, string>("OriginFlowVersion", flowVersion);
      yield return new KeyValuePair<string, string>("OriginWorkflowVersion", workflowVersion);
    }

    /// <summary>
    /// Sets the model object identifiers.
    /// </summary>
    /// <param name="identifier">The object identifier.</param>
    /// <param name="verIdentifier">The version identifier.</param>
    public void SetObjectIdentifier(Guid identifier, Guid verIdentifier)
    {
      _objectIdentifier = identifier;
      _versionIdentifier = verIdentifier;
    }

    /// <summary>
    /// Reload the server objects
    /// </summary>
    public void ReloadServerObjects()
    {
      this._workflowAdminSession.ReloadServerObjects(false);
    }

    /// <summary>
    /// Loads the content.
    /// </summary>
    public void LoadContent()
    {
      // Looks the object up again in the session's current list, so a reload that dropped it
      // clears the editor and leaves no stale data shown.
      SharedFlowServerObject serverObject = this._workflowAdminSession.ServerObjects.FirstOrDefault(x => x.Identifier == this._objectIdentifier);

      if (serverObject == null)
      {
        this.ClearContent();
        return;
      }

      // The object and its version are checked separately; either one missing clears the editor,
      // and nothing is loaded halfway.
      var version = this._workflowAdminSession.GetServerLoadedVersion(this._versionIdentifier);

      if (version == null)
      {
        this.ClearContent();
        return;
      }

      // Language codes are read anew on every load, so a change in the available languages shows
      // on the next load.
      this.DesignerModel.LoadServerObject(serverObject, version, this._getLanguageCodes());
    }

    /// <summary>
    /// Saves the applicationpackage meta data (title, description, etc...)
    /// </summary>
    /// <param name="serverObject">server object</param>
    /// <param name="version">version of the application package</param>
    /// <returns>
    ///   <c>true</c> if we successfully saved the meta data, otherwise <c>false</c>
    /// </returns>
    public bool SaveMetaDataAsync(SharedFlowServerObject serverObject, SharedFlowServerObjectVersion version)
    {
      // The && short-circuits: if the server object fails to save, the version meta data is never
      // sent. A true result means both saves succeeded. The call runs synchronously despite the
      // method's name.
      bool result = this._workflowAdminSession.SaveServerObject(serverObject) && this._workflowAdminSession.SaveVersionMetaData(version);

      return result;
    }

    /// <summary>
    /// Clears currently loaded meta data
    /// </summary>
    public void ClearContent()
    {
      // Only the object identifier is reset; the version identifier is kept. With an empty object
      // identifier, GetCurrentServerObject and GetCurrentVersionObject return null until
      // SetObjectIdentifier is called again.
      this._objectIdentifier = Guid.Empty;
      this.DesignerModel.Clear();
    }

    /// <summary>
    /// Determines whether this customer is allowed to write extended meta data
    /// </summary>
    /// <returns><c>true</c> the customer is allowed, otherwise <c>false</c></returns>
    public bool GetAllowExtendedWriteAccess()
    {
      return this._customerExtendedInfoProvider.GetCustomerExtendedInfo().AllowExtendedWriteAccess;
    }

    /// <summary>
    /// Gets the process tags defined for the environment.
    /// </summary>
    /// <returns>
    /// The tags.
    /// </returns>
    public IEnumerable<KeyValuePair<string, string>> GetEnvironmentProcessTags()
    {
      return this._customerExtendedInfoProvider.GetCustomerExtendedInfo().ProcessTags;
    }

    /// <summary>
    /// Gets workflow type as a string
    /// </summary>
    /// <returns>package type</returns>
    public string GetWorkflowType()
    {
      // Gives an empty string, not null, when no object is loaded.
      return this.GetCurrentServerObject()?.MetaData.Type.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Gets the current server object.
    /// </summary>
    /// <returns>server object loaded in the meta data model</returns>
    public SharedFlowServerObject GetCurrentServerObject()
    {
      return this._workflowAdminSession.ServerObjects.FirstOrDefault(s => s.Identifier == this._objectIdentifier);
    }

    /// <summary>
    /// Gets the current version object.
    /// </summary>
    /// <returns>version object loaded in the meta data model</returns>
    public SharedFlowServerObjectVersion GetCurrentVersionObject()
    {
      var serverObject = this.GetCurrentServerObject();
      if (serverObject == null)
      {
        return null;
      }

      // Returns null when the version identifier matches none of the loaded object's versions.
      return serverObject.Versions.FirstOrDefault(v => v.VersionIdentifier == this._versionIdentifier);
    }
  }
}
