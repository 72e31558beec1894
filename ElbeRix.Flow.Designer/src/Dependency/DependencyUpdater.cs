/*
 * Points workflows and fragments that reference a given workflow at a newer version of it. For
 * each server object id it starts a new version from the latest one, deserializes the content, and
 * rewrites matching terminate-task links and suitcase items, including those nested in subworkflow
 * items. If anything changed it saves the content and can repeat the process for that object's own
 * reverse dependencies. One UpdateDependencyContext collects the versions created along the way.
 * They are committed only after every object has been handled, and then optionally published, with
 * server objects reloaded after each phase.
 */
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Canvas.Items;
using ElbeRix.Flow.Designer.CanvasItems;
using ElbeRix.Flow.Designer.Data;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter.Interfaces;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Framework.Diagnostic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Dependency
{
	public class DependencyUpdater : IDependencyUpdater
	{
		private readonly IWorkflowDocumentPresenter workflowDocumentPresenter;
		private readonly IOperationProgressInfo operationProgressInfo;
		private readonly IWorkflowSerializer workflowSerializer;
		private readonly IPublishService publishService;
		private readonly IDependencyCalculator dependencyCalculator;

		public DependencyUpdater(
			IWorkflowDocumentPresenter workflowDocumentPresenter,
			IOperationProgressInfo operationProgressInfo,
			IWorkflowSerializer workflowSerializer,
			IPublishService publishService,
			IDependencyCalculator dependencyCalculator)
		{
			this.workflowDocumentPresenter = workflowDocumentPresenter;
			this.operationProgressInfo = operationProgressInfo;
			this.workflowSerializer = workflowSerializer;
			this.publishService = publishService;
			this.dependencyCalculator = dependencyCalculator;
		}

		public async Task<IEnumerable<DesignerVersionIdentifier>> UpdateVersionReferences(
			IEnumerable<Guid> serverObjectIdsToUpdate,
			DependencyWorkflowTarget workflowTarget,
			DependencyUpdateOptions options)
		{
			// A single context is shared by every call, including the recursive ones, so a version
			// created earlier in this run is reused rather than mistaken for someone else's
			// uncommitted version.
			var context = new UpdateDependencyContext();
			foreach (var serverObjectIdToUpdate in serverObjectIdsToUpdate)
			{
				await this.CreateVersionAndItemItems(serverObjectIdToUpdate, workflowTarget, options, context);
			}

			// Committing waits until all creation and transitive recursion is finished, so each
			// created version holds every rewrite before it is committed; publishing then works
			// from the same list.
			await CommitAllCreatedVersions(options, context);
			await PublishAllCommittedVersions(options, context);

			return context.CreatedVersions;
		}

		private async Task PublishAllCommittedVersions(
			DependencyUpdateOptions options,
			UpdateDependencyContext context)
		{
			if (options.PublishWorkflows)
			{
				this.operationProgressInfo.AddLog(OperationProgressSourceLevels.Information, "Start publishing workflows.");
				// Only created versions of non-fragment objects are compiled and published; a
				// failed publish is logged as an error and the loop carries on with the next
				// version.
				foreach (var createdVersion in context.CreatedVersions.Where(v => !this.workflowDocumentPresenter.IsFragment(v.ServerObjectIdentifier)))
				{
					var success = await this.publishService.CompileAndPublishUnopenVersion(createdVersion.ServerObjectIdentifier, createdVersion.VersionIdentifier, true, false);
					if (success)
					{
						this.operationProgressInfo.AddLog(OperationProgressSourceLevels.Information, $"Publish '{this.workflowDocumentPresenter.GetDisplayName(createdVersion.ServerObjectIdentifier)}' done.");
					}
					else
					{
						this.operationProgressInfo.AddLog(OperationProgressSourceLevels.Error, $"Publish '{this.workflowDocumentPresenter.GetDisplayName(createdVersion.ServerObjectIdentifier)}' failed. Check workflow for errors.");
					}
				}

				this.operationProgressInfo.AddLog(OperationProgressSourceLevels.Information, "Fetching latest state from server.");

				// This reload runs only when publishing was requested; the commit phase reloads
				// separately.
				await this.workflowDocumentPresenter.ReloadOnlyServerObjects();
			}
		}

		private async Task CommitAllCreatedVersions(
			DependencyUpdateOptions options,
			UpdateDependencyContext context)
		{
			foreach (var versionIdentifier in context.CreatedVersions)
			{
				this.operationProgressInfo.AddLog(OperationProgressSourceLevels.Information, $"Commit '{this.workflowDocumentPresenter.GetDisplayName(versionIdentifier.ServerObjectIdentifier)}'");
				await this.workflowDocumentPresenter.CommitCurrentVersionAsync(versionIdentifier.VersionIdentifier, options.CommitComment, false);
			}

			// Runs even when no version was created, for example when every id was excluded or
			// skipped.
			await this.workflowDocumentPresenter.ReloadOnlyServerObjects();
		}

		private async Task CreateVersionAndItemItems(Guid serverObjectIdToUpdate, DependencyWorkflowTarget workflowTarget, DependencyUpdateOptions options, UpdateDependencyContext context)
		{
			// Excluded ids return before any logging or version handling.
			if (options.ExcludedServerObjects.Contains(serverObjectIdToUpdate))
			{
				return;
			}

			var versionCreated = false;
			this.operationProgressInfo.AddLog(OperationProgressSourceLevels.Information, $"Checking dependency '{workflowDocumentPresenter.GetDisplayName(serverObjectIdToUpdate)}'");

			var versionIdentifier = this.workflowDocumentPresenter.GetCreatedVersionIdentifier(serverObjectIdToUpdate);
			// A non-empty created version that is absent from the context was started outside this
			// run, so the object is skipped. A version that is in the context, for example one
			// reached again through a second dependency path, is reused and edited again.
			if (versionIdentifier != Guid.Empty && context.CreatedVersions.All(v => v.VersionIdentifier != versionIdentifier))
			{
				this.operationProgressInfo.AddLog(OperationProgressSourceLevels.Warning, $"Uncommitted version detected, skipping '{this.workflowDocumentPresenter.GetDisplayName(serverObjectIdToUpdate)}'");
				return;
			}

			// versionCreated is set only for a version started here, so a reused version is never
			// reverted below.
			if (versionIdentifier == Guid.Empty)
			{
				versionIdentifier = await this.workflowDocumentPresenter.StartNewVersionFromLatestAsync(serverObjectIdToUpdate);
				context.RegisterCreatedVersion(serverObjectIdToUpdate, versionIdentifier);
				versionCreated = true;
			}

			var container = await LoadAndDeserializeContainer(versionIdentifier);

			var replacedCanvasItems = (await ReconfigureItemsToNewVersion(workflowTarget, container.Items, options)).ToList();

			// A freshly started version with no changed items is reverted and removed from the
			// context, so it is neither committed nor published.
			if (!replacedCanvasItems.Any() & versionCreated)
			{
				await this.workflowDocumentPresenter.RevertCurrentVersionAsync(serverObjectIdToUpdate, versionIdentifier, false);
				context.UnRegisterCreatedVersion(serverObjectIdToUpdate, versionIdentifier);
				return;
			}

			if (replacedCanvasItems.Any())
			{
				await SaveAdjustedItems(container.Items, container, versionIdentifier);
				if (options.UpdateTransitiveDependencies)
				{
					var reverseDependencies = await dependencyCalculator.GetReverseDependencies(serverObjectIdToUpdate, false);
					// The new target describes this object's just-saved version, so its own
					// dependents are pointed at that version rather than at the original target.
					var target = new DependencyWorkflowTarget(serverObjectIdToUpdate, versionIdentifier, container.Container);
					foreach (var transitiveReverseDependency in reverseDependencies)
					{
						await this.CreateVersionAndItemItems(transitiveReverseDependency, target, options, context);
					}
				}
			}
		}

		/// <summary>
		/// Dependencies are calculated twice over the same items, once with the flag true and once
		/// false, and stored as version and direct dependencies. The items are serialized with the
		/// container's existing header, swimlanes and phases into the given version.
		/// </summary>
		private async Task SaveAdjustedItems(IEnumerable<CanvasItem> canvasItems, DeserializedContainer container, Guid createdVersionId)
		{
			var canvasItemsAsArray = canvasItems.ToArray();
			var versionDependencies = await dependencyCalculator.GetDependencies(canvasItemsAsArray, true);
			var directDependencies = await dependencyCalculator.GetDependencies(canvasItemsAsArray, false);

			var data = new SharedFlowServerVersionData
			{
				Data = this.workflowSerializer.SerializeContent(canvasItemsAsArray, container.Container.Header, container.Swimlanes, container.SwimlanePhases),
				VersionDependencies = versionDependencies.ToList(),
				DirectDependenciesOrNull = directDependencies.ToList(),
				VersionIdentifier = createdVersionId,
			};

			await this.workflowDocumentPresenter.SaveVersionContentAsync(data);
		}

		/// <summary>
		/// Changes matching items in place and returns those at this level plus any found inside
		/// subworkflow items. Subworkflow recursion runs whatever the options are, while each
		/// option only enables its own item kind.
		/// </summary>
		private async Task<IEnumerable<CanvasItem>> ReconfigureItemsToNewVersion(DependencyWorkflowTarget workflowTarget, IEnumerable<CanvasItem> allCanvasItems, DependencyUpdateOptions options)
		{
			var changedItems = new List<CanvasItem>();

			if (options.UpdateLinkedWorkflows)
			{
				// Example: a terminate item linked to the target workflow at version V1, while the
				// target is V2, is rewritten. One already at V2, with an empty version, or linked
				// to another workflow is left alone.
				foreach (var terminationWorflowItem in allCanvasItems.OfType<TerminateTaskItem>().Where(t => t.Configuration != null && t.Configuration.LinkedVersionIdentifier != Guid.Empty && t.Configuration.LinkedWorkflowIdentifier == workflowTarget.ServerObjectId && t.Configuration.LinkedVersionIdentifier != workflowTarget.VersionId))
				{
					ConfigureTerminationWorkflowItem(workflowTarget, terminationWorflowItem);
					changedItems.Add(terminationWorflowItem);
				}
			}

			if (options.UpdateSuitcaseItems)
			{
				var suiteCaseItems = allCanvasItems.OfType<SuitcaseItem>().Where(x => x.Configuration != null && x.Configuration.VersionIdentifier != Guid.Empty);

				foreach (var suiteCaseItem in suiteCaseItems)
				{
					// A suitcase item matches when its component id resolves to the target's
					// server object id and its version differs from the target version.
					if (suiteCaseItem.Configuration.ComponentId.HasValue && workflowTarget.ServerObjectId == await this.workflowDocumentPresenter.GetObjectIdentifierAsync(suiteCaseItem.Configuration.ComponentId.Value) && workflowTarget.VersionId != suiteCaseItem.Configuration.VersionIdentifier)
					{
						var versionInformation = await this.workflowDocumentPresenter.GetVersionInformationAsync(workflowTarget.VersionId);
						// The label is built from the target workflow's display name followed by
						// "V." and the new version information.
						var versionString = $"{this.workflowDocumentPresenter.GetDisplayName(workflowTarget.ServerObjectId)}V.{versionInformation}";
						suiteCaseItem.Configuration.UpdateConfiguration(workflowTarget.VersionId, versionString, workflowTarget.OutputVariableCollection, workflowTarget.StartParameters, workflowTarget.IsMachineWorkflow);
						changedItems.Add(suiteCaseItem);
					}
				}
			}

			// Nested items go through the same rules with the same target and options.
			foreach (var subWorkflowItem in allCanvasItems.OfType<SubworkflowItem>())
			{
				changedItems.AddRange(await ReconfigureItemsToNewVersion(workflowTarget, subWorkflowItem.Configuration.Items, options));
			}

			return changedItems;
		}

		private void ConfigureTerminationWorkflowItem(DependencyWorkflowTarget workflowTarget, TerminateTaskItem item)
		{
			// Variable mappings are refreshed from the target's start parameters before the linked
			// identifiers are overwritten.
			item.Configuration.UpdateLinkedWorkflowVariableMappings(workflowTarget.StartParameters.WorkflowVariableCollection);
			item.Configuration.LinkedVersionIdentifier = workflowTarget.VersionId;
			item.Configuration.LinkedWorkflowIdentifier = workflowTarget.ServerObjectId;
		}

		/// <summary>
		/// Reads the stored data of the given version from the presenter and hands it to the
		/// serializer.
		/// </summary>
		private async Task<DeserializedContainer> LoadAndDeserializeContainer(Guid createdVersionId)
		{
			var data = await this.workflowDocumentPresenter.GetVersionDataAsync(createdVersionId);
			var container = this.workflowSerializer.DeserializeContainer(data);
			return container;
		}
	}
}
