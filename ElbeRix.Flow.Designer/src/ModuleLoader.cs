/*
 * Loads a flow module from the studio API. It builds an editable module reference for the
 * organization, fetches the design data, decodes the content as UTF-8 text, deserializes the model
 * and parses the model's name and source. When no design data comes back, it returns a shared
 * empty module.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Engine.Scripting2;
using Engine.Scripting2.Parsing;
using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Cloud.Dto;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Designer
{
    internal class ModuleLoader : IModuleLoader
    {
        private readonly IStudioApiClient _apiClient;
        private readonly Guid _organizationId;

        public ModuleLoader(IStudioApiClient apiClient, Guid organizationId)
        {
            _apiClient = apiClient;
            _organizationId = organizationId;
        }

        public async Task<FlowModule> LoadModule(Asset module)
        {
            // The reference asks for the latest committed version, or the head version when there
            // is none, on the main branch and with no package.
            var reference = new FlowAppReference(
                edit: true,
                orgId: _organizationId,
                packageId: Actually.No<Guid>(),
                appId: module.Id,
                appVersion: module.LatestCommittedVersionId ?? module.HeadVersionId,
                branch: module.MainBranchId,
                FlowAppReference.ItemType.Module
            );
            var maybeDesignData = await _apiClient.GetDesignData(reference);
            if (maybeDesignData.TryGetValue(out DesignDataDto designData))
            {
                var model = ModelSerializer.DeserializeModule(Encoding.UTF8.GetString(designData.Content));
                return ExpressionParser.Instance.ParseModule(model.Name, model.Source);
            }

            return _emptyModule;
        }

        /// <summary>
        /// Parsed once from empty source and returned as the same instance for every module that
        /// has no design data.
        /// </summary>
        private static readonly FlowModule _emptyModule = ExpressionParser.Instance.ParseModule("Empty", "");
    }
}
