/*
 * Builds an ApplicationMetaDataModel from an admin session, binds it to its view on load, and
 * forwards load, reload, clear, save and reset requests to it. LoadContent sets the object and
 * version identifiers before loading, while ReloadContent reuses whichever ones were set last.
 * Saving and resetting both act on the model's current server object and version.
 */
using ElbeRix.Flow.Client.Admin;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter
{
   public class ApplicationMetaDataPresenter
   {
      private readonly IApplicationMetaDataView view;

      public ApplicationMetaDataModel Model { get; }

      public ApplicationMetaDataPresenter(IApplicationMetaDataView view, IAdminSession adminSession)
      {
         this.view = view;
         Model = new ApplicationMetaDataModel(
            adminSession.WorkflowAdminSession,
            adminSession.EnvironmentConfigurationSession, 
            () => adminSession.FlowSession.FlowServerContact.LanguageCodes.ToList());
      }

      public void OnLoad()
      {
         view.BindModel(Model);
      }

      public void LoadContent(Guid identifier, Guid versionIdentifier)
      {
         Model.SetObjectIdentifier(identifier, versionIdentifier);
         Model.LoadContent();
      }

      public void ReloadContent()
      {
         Model.LoadContent();
      }

      public void ClearContent()
      {
         Model.ClearContent();
      }

      public Task ReloadServerObjects()
      {
         return Task.Run(() => Model.ReloadServerObjects());
      }

      public async Task<bool> SaveCurrentAsync()
      {
         // Runs on the thread pool: designer edits are first copied into the server object and
         // version, then the metadata save's result becomes the task's result.
         return await Task<bool>.Run(() =>
         {
            var currentDefaultSharedFlowServerObject = Model.GetCurrentServerObject();
            var currentSharedFlowServerObjectVersion = Model.GetCurrentVersionObject();

            if (currentDefaultSharedFlowServerObject == null || currentSharedFlowServerObjectVersion == null)
            {
               return true; // no flow selected in grid
            }

            Model.DesignerModel.SaveToObject(currentDefaultSharedFlowServerObject, currentSharedFlowServerObjectVersion);

            return Model.SaveMetaDataAsync(currentDefaultSharedFlowServerObject, currentSharedFlowServerObjectVersion);
         });
      }

      public void ResetToCurrentServerObject()
      {
         var currentDefaultSharedFlowServerObject = Model.GetCurrentServerObject();
         var currentSharedFlowServerObjectVersion = Model.GetCurrentVersionObject();

         if (currentDefaultSharedFlowServerObject == null || currentSharedFlowServerObjectVersion == null)
         {
            return; // no flow selected in grid
         }
         // Unlike saving, this runs synchronously on the caller's thread.
         Model.DesignerModel.ResetFromCurrentServerObject(currentDefaultSharedFlowServerObject, currentSharedFlowServerObjectVersion);
      }
   }
}
