/*
 * Asynchronously loads a script module from a cloud asset.
 */
using System.Threading.Tasks;
using Engine.Scripting2;
using ElbeRix.Flow.Designer.Cloud;

namespace ElbeRix.Flow.Designer
{
    public interface IModuleLoader
    {
        Task<FlowModule> LoadModule(Asset module);
    }
}
