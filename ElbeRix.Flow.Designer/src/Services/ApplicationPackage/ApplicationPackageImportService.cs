/*
 * Imports an application package file to the server. The public method has
 * ApplicationPackageStudioFileService clear the import folder and extract the archive into it,
 * asks the user what to do when the package identifier already exists in the session, then rezips
 * the extracted files. The rezipped file is opened as a stream and handed to a new
 * ApplicationPackageConfigurationPresenter, whose optional result becomes the task's bool. The
 * file and presenter services are created in the constructor and exposed as virtual properties.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Forms.ApplicationPackage;
using Newtonsoft.Json;
using Elberix.Flow.Studio.Common;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;

namespace ElbeRix.Flow.Designer.Services.ApplicationPackage;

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
    /// Unpacks the .apppkg into the import folder and reads its package description. A package
    /// the session holds already is replaced, imported as a new package, or (Cancel) not imported
    /// at all: then null. The unpacked files are packed again and sent to the server.
    /// </summary>
    public Task<bool> GetImportApplicationPackageTaskOrNull(string importFilePath, Guid folder)
    {
        // Wiping the folder first keeps files from an earlier import out of this package.
        FileService.CleanImportPath();
        var entries = FileService.UnzipAndGetZipEntriesInfo(importFilePath);
        // Without ServerApplicationPackageFile.json in the archive, package stays null and the
        // duplicate check is skipped, so the import goes ahead directly.
        var package = entries.ServerApplicationPackageFilePath == null
            ? null
            : JsonConvert.DeserializeObject<SharedApplicationPackageBasic>(File.ReadAllText(entries.ServerApplicationPackageFilePath));

        var createNewPackage = false;
        if (package != null && ApplicationPackageAlreadyExists(package.Identifier))
        {
            using (var form = new OverwriteApplicationPackageForm())
            {
                form.AppPackageExistsLabel.Text = $"Application package id {package.Identifier} already exists. ";
                var answer = form.ShowDialog();
                if (answer == DialogResult.Cancel)
                {
                    return null;
                }
                // Retry is the answer mapped to a new package; any answer other than Cancel or
                // Retry leaves createNewPackage false.
                createNewPackage = answer == DialogResult.Retry;
            }
        }

        // The rezipped file is written into the same import folder; ZipUpdatedFiles skips paths
        // containing "apppkg", so the new archive does not include itself.
        var updatedFilePath = FileService.GetImportUpdatedFilePath();
        FileService.ZipUpdatedFiles(updatedFilePath);
        return ImportFileToServer(updatedFilePath, createNewPackage);
    }

    private static async Task<bool> ImportFileToServer(string filePath, bool createNewPackage)
    {
        // The using block wraps the await, so the file stays open until the server import
        // completes.
        using (var stream = File.OpenRead(filePath))
        {
            return await ImportPackageToServer(stream, createNewPackage);
        }
    }

    private bool ApplicationPackageAlreadyExists(Guid appPackageId)
    {
        return ApplicationPackagePresenter.ApplicationPackageExistInSession(appPackageId);
    }

    private static async Task<bool> ImportPackageToServer(Stream stream, bool createNewPackage)
    {
        // A fresh presenter is created because this static method can't reach the instance's
        // ApplicationPackagePresenter.
        var presenter = new ApplicationPackageConfigurationPresenter();
        // stream.CopyTo is passed as a method group, so the presenter decides where the package
        // bytes are copied.
        var optConfigurationId = await presenter.ImportPackage(stream.CopyTo, createNewPackage);
        // No value counts as failure: the result is true only when the presenter returns a value
        // of true.
        return optConfigurationId.HasValue && optConfigurationId.Value;
    }
}
