/*
 * Supports a connector grid by listing shared connector configurations of one species from the
 * admin session and by writing a chosen mapped connector name onto an application package's
 * connector. The package is then saved back through the package presenter. Server calls run on the
 * thread pool via Task.Run.
 */
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
   public class AppPackageConnectorsGridViewPresenter
   {
      private readonly IApplicationPackageConfigurationPresenter applicationPackagePresenter;

      private string currentMappedConnectorName = "";

      public AppPackageConnectorsGridViewPresenter(IApplicationPackageConfigurationPresenter presenter)
      {
         applicationPackagePresenter = presenter;
      }

      public async Task<List<SharedConnectorConfiguration>> GetAvailableConnectorsByTypeAsync(string species)
      {
         // A null anywhere along the session chain, or a null result, yields an empty list instead
         // of null; species is matched by exact string equality.
         return (await Task.Run(() => applicationPackagePresenter?.AdminSession?.BasicAdminSession?.GetConnectorConfigurations()?.FindAll(c => c.Species == species))) ?? new List<SharedConnectorConfiguration>();
      }

      public async Task NewMappedConnectorNameAsync(Guid applicationPackageID, string newMappedConnectorName, string applicationConnectorName)
      {
         if (!string.IsNullOrEmpty(currentMappedConnectorName) && newMappedConnectorName == currentMappedConnectorName && string.IsNullOrEmpty(newMappedConnectorName))
         {
            return;
         }
         
         var applicationPackage = await Task.Run(() => applicationPackagePresenter.GetApplicationPackageConfiguration(applicationPackageID));

         if (applicationPackage == null)
         {
            return;
         }

         // Only the first connector whose NewConnectorName equals the grid's connector name is
         // updated; if none matches, the unchanged list is still saved.
         if (applicationPackage.ConnectorConfigurations.Find(conn => conn.NewConnectorName == applicationConnectorName) != null)
         {
            applicationPackage.ConnectorConfigurations.Find(conn => conn.NewConnectorName == applicationConnectorName).MappedConnectorName = newMappedConnectorName;
         }
         
         await Task.Run(() => applicationPackagePresenter?.SaveApplicationPackageConnectors(applicationPackageID, applicationPackage.ConnectorConfigurations));

         // Recorded only after the save; the early return for a missing package keeps the previous
         // value.
         currentMappedConnectorName = newMappedConnectorName;
      }
   }
}
