using Autofac;
using ElbeRix.Framework.DependencyInjection;

namespace ElbeRix.Framework.DotNet.DependencyInjection
{
    /// <summary>
    /// Base of a program's bootstrapper: the derived class sets Instance and registers its services
    /// on Builder; Run builds the container and hands it to NcDependencyResolver.Instance.
    /// </summary>
    public abstract class AutofacBootstraper
    {
        protected AutofacBootstraper()
        {
            Builder = new ContainerBuilder();
        }

        protected static AutofacBootstraper Instance { get; set; }

        protected ContainerBuilder Builder { get; }

        protected abstract void Register();

        protected static void Run()
        {
            Instance.Register();
            var container = Instance.Builder.Build();
            NcDependencyResolver.Instance = new NcDependencyResolver(container);
        }
    }
}
