using System;
using Autofac;

namespace ElbeRix.Framework.DependencyInjection
{
    /// <summary>
    /// The program-wide resolver over the container a bootstrapper built; Instance is set when the
    /// bootstrapper runs and stays null before that.
    /// </summary>
    public class NcDependencyResolver
    {
        private readonly ILifetimeScope _scope;

        public NcDependencyResolver(ILifetimeScope scope)
        {
            _scope = scope ?? throw new ArgumentNullException(nameof(scope));
        }

        public static NcDependencyResolver Instance { get; set; }

        public T Resolve<T>()
        {
            return _scope.Resolve<T>();
        }
    }
}
