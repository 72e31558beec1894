/*
 * Sets up the designer's Autofac container. Create makes the one Bootstrapper and calls Run, and
 * the Register override maps each service interface to the class that implements it. Every
 * registration is SingleInstance, so within the container each interface resolves to one shared
 * object. That includes the serializer, the loggers, configuration, application and user settings,
 * and one message handler for each message payload type.
 */
using Autofac;
using ElbeRix.Flow.Designer.ApplicationSettings;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Communication.DC.Administration.Branding;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.WorkflowSubscription;
using ElbeRix.Framework.Configuration;
using ElbeRix.Framework.DotNet.ApplicationSettings;
using ElbeRix.Framework.DotNet.Configuration;
using ElbeRix.Framework.DotNet.Log;
using ElbeRix.Framework.DotNet.UserSettings;
using ElbeRix.Framework.Diagnostic.Log;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Serialization;
using ElbeRix.Framework.DotNet.DependencyInjection;

namespace ElbeRix.Flow.Designer.Ioc
{
    public class Bootstrapper : AutofacBootstraper
    {
        /// <summary>
        /// Later calls return at once because Instance is already set. Instance is assigned before
        /// Run is called.
        /// </summary>
        public static void Create()
        {
            if (Instance != null)
                return;

            Instance = new Bootstrapper();
            Run();
        }

        /// <summary>
        /// The constructor is private, so Create is the only way shown to make an instance.
        /// </summary>
        private Bootstrapper()
        {
        }

        /// <summary>
        /// Builder comes from the base class. All registrations here use SingleInstance, so the
        /// container hands out the same object for a given interface every time it resolves it.
        /// </summary>
        protected override void Register()
        {
            Builder.RegisterType<JsonDotNetSerializerWithObjectTypeNameHandling>().As<ISerializerWithObjectTypeNameHandling>().SingleInstance();
            Builder.RegisterType<NoLogger>().As<INcLogger>().SingleInstance();
            Builder.RegisterType<NcDiagnosticLogger>().As<INcDiagnosticLogger>().SingleInstance();
            Builder.RegisterType<DotNetDedicatedStorageLogger>().As<INcDedicatedStorageLogger>().SingleInstance();
            Builder.RegisterType<ExeConfigurationProvider>().As<IConfigurationProvider>().SingleInstance();
            Builder.RegisterType<DotNetConfigurationManager>().As<IConfigurationManager>().SingleInstance();
            Builder.RegisterType<StudioSettings>().As<IApplicationSettings>().SingleInstance();
            Builder.RegisterType<UserSettings<StudioUserSettings>>().As<IUserSettings<StudioUserSettings>>().SingleInstance();
            // Each payload type has its own handler. Every component that resolves, for example,
            // IMessageHandler<SharedTheme> gets the same handler object and so shares any state it
            // holds.
            Builder.RegisterType<MessageHandler<SharedTheme>>().As<IMessageHandler<SharedTheme>>().SingleInstance();
            Builder.RegisterType<MessageHandler<SharedApplicationPackageBasic>>().As<IMessageHandler<SharedApplicationPackageBasic>>().SingleInstance();
            Builder.RegisterType<MessageHandler<DesignerDisplaySettings>>().As<IMessageHandler<DesignerDisplaySettings>>().SingleInstance();
            Builder.RegisterType<MessageHandler<SharedDistributedVersion>>().As<IMessageHandler<SharedDistributedVersion>>().SingleInstance();
            Builder.RegisterType<MessageHandler<IRealignableForm>>().As<IMessageHandler<IRealignableForm>>().SingleInstance();
        }
    }
}
