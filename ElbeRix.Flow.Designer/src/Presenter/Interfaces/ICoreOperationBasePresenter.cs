using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElbeRix.Flow.Designer.Presenter.Interfaces
{
    /// <summary>
    /// Presenter operations on server objects and their versions.
    /// </summary>
    public interface ICoreOperationBasePresenter
    {
        /// <summary>
        /// Resolves the server object that owns a given version.
        /// </summary>
        SharedFlowServerObject GetServerObjectFromVersionIdentifier(Guid versionIdentifier);

        /// <summary>
        /// Returns a list of all recursive dependencies (dependants - objects that have those objects as dependencies) for a list of a objects with version identifiers.
        /// This method calls the server to lookup the dependencies.
        /// </summary>
        /// <param name="versionDependencies">A list of objects with version identifiers.</param>
        /// <returns>Returns a list containing all objects with version identifiers that are either dependencies or dependants to any of the objects in the given list.</returns>
        Task<IEnumerable<Guid>> GetAllVersionDependenciesAsync(IEnumerable<Guid> versionDependencies);

        /// <summary>
        /// Gets the superior folder identifiers for an object's identifier.
        /// The object must have some FlowHeader (Menu, Workflow etc.) in a version.
        /// The first folder identifier in the list is the identifier of the folder where the object is stored directly.
        /// </summary>
        /// <param name="identifier">The object's identifier.</param>
        /// <returns>Returns a list of identifiers of all folders that are of relevance to the passed shared element.</returns>
        IEnumerable<Guid> GetSuperiorObjectIdentifiers(Guid identifier);

        /// <summary>
        /// Gets a server object by its identifier.
        /// </summary>
        SharedFlowServerObject GetServerObject(Guid serverObjectIdentifier);

        /// <summary>
        /// Gets all parent versions (labels) for the server object identified by serverObjectIdentifier.
        /// </summary>
        /// <param name="serverObjectIdentifier">The server object's identifier.</param>
        /// <returns>A list of FlowServerObjectVersion instances containing runtime data for all versions.</returns>
        /// <remarks>
        /// This function works like FlowServerObject.GetSuperiorVersions, which will return the same set of 
        /// FlowServerObjectVersion instances typically ordered by version date,
        /// but differs from it in that it will either use a method of IFlowSession to retrieve this data from the server,
        /// or optimize things in such a way that a method is called that will select the information in one command to the server.
        /// Otherwise lazy loading will be invoked several times.
        /// </remarks>
        IEnumerable<SharedFlowServerObjectVersion> GetSuperiorVersions(Guid serverObjectIdentifier);

        /// <summary>
        /// Gets the packed XML for the runtime data for a version identified by versionIdentifier
        /// </summary>
        /// <param name="versionIdentifier">The version identifier for the server object.</param>
        /// <returns>A string/XML containing the dehydrated runtime data.</returns>
        Task<string> GetVersionDataAsync(Guid versionIdentifier);
    }
}
