using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;

namespace ElbeRix.Flow.Designer.Services.ApplicationPackage;

/// <summary>
/// Builds its own file, connector-mapping, container and presenter services on construction; the
/// virtual properties let a subclass supply other instances.
/// </summary>
public class ApplicationPackageImportService
{
    public virtual ApplicationPackageStudioFileService FileService { get; }
    public virtual CanvasItemConnectorMappingsService ConnectorMappingsService { get; }
    public virtual DataContainerService ContainerService { get; }
    public virtual ApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }

    private IProgressService ProgressService { get; }

    public ApplicationPackageImportService(IProgressService progressService)
    {
        ProgressService = progressService;
        FileService = new ApplicationPackageStudioFileService();
        ConnectorMappingsService = new CanvasItemConnectorMappingsService();
        ContainerService = new DataContainerService();
        ApplicationPackagePresenter = new ApplicationPackageConfigurationPresenter();
    }

    /// <summary>
    /// Checks only the presenter's current session, not the server.
    /// </summary>
    private bool ApplicationPackageAlreadyExists(Guid appPackageId)
    {
        return ApplicationPackagePresenter.ApplicationPackageExistInSession(appPackageId);
    }

    /// <summary>
    /// Uses a separate presenter from ApplicationPackagePresenter. stream.CopyTo is passed as a
    /// method group, so the presenter chooses the target stream. A null result counts as false.
    /// </summary>
    private static async Task<bool> ImportPackageToServer(Stream stream, bool createNewPackage)
    {
        var presenter = new ApplicationPackageConfigurationPresenter();
        var optConfigurationId = await presenter.ImportPackage(stream.CopyTo, createNewPackage);
        return optConfigurationId.HasValue && optConfigurationId.Value;
    }
}
