/*
 * Starts the designer. It hooks display-change notifications, resolves missing assemblies from the
 * executable's resources, runs the bootstrapper and subscribes the form realigner to two message
 * handlers. It then reads the chosen installation from secure storage, maps it to the admin
 * service endpoints and optionally moves them onto an override host. Next it builds one token
 * provider that the API and connector clients share. Finally it hands these, with the state
 * managers, the app address and an autosave folder, to the application controller and runs it with
 * the command-line arguments.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

using ElbeRix.Flow.Designer.Cloud;
using ElbeRix.Flow.Designer.Hub;
using ElbeRix.Flow.Designer.Ioc;
using ElbeRix.Flow.Designer.Interfaces;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Framework.DependencyInjection;

namespace ElbeRix.Flow.Designer
{
    static class Program
    {
        /// <summary>
        /// Resolved from the container after the bootstrapper runs; the display-settings event
        /// handler publishes through it.
        /// </summary>
        private static IMessageHandler<DesignerDisplaySettings> DesignerDisplaySettingsMessageHandler { get; set; }
        private static IMessageHandler<IRealignableForm> RealignableFormMessageHandler { get; set; }
        private static FormRealigner FormRealigner { get; set; }

        [STAThread]
        static void Main(string[] parameters)
        {
            // Display changes reach the static handler at the end of this class, which republishes
            // them as a Change message to subscribers such as the form realigner.
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Registered before the bootstrapper runs. When the runtime cannot locate an assembly,
            // it is looked up as an embedded resource named from the prefix, the simple name and
            // ".dll"; for example, "Foo, Version=..." becomes "ElbeRix.WMD.App.Foo.dll".
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                string name = new AssemblyName(args.Name).Name;
                var resourceName = "ElbeRix.WMD.App." + name + ".dll";
                using (var streamC = thisExe.GetManifestResourceStream(resourceName))
                {
                    if (streamC == null)
                    {
                        Logger.Log("[Studio_Main] Tried to load " + name + " but didn't find it in the executable.");
                        return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.FullName == args.Name);
                    }
                    Logger.Log("[Studio_Main] Loaded " + streamC.Length + " bytes.");

                    // Reads the resource into a byte array and loads the assembly from memory,
                    // with no file on disk.
                    byte[] assembly = new byte[streamC.Length];
                    streamC.Read(assembly, 0, assembly.Length);
                    Logger.Log("[Studio_Main] Loaded " + streamC.Length + " bytes.");
                    return System.Reflection.Assembly.Load(assembly);
                }
            };

            Logger.Log("[Studio_Main] Trying to create Bootstrapper..");
            Bootstrapper.Create();
            // These lookups need the container set up by Bootstrapper.Create, so they must follow
            // it.
            DesignerDisplaySettingsMessageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<DesignerDisplaySettings>>();
            RealignableFormMessageHandler = NcDependencyResolver.Instance.Resolve<IMessageHandler<IRealignableForm>>();

            // The realigner gets the working area of the screen that contains point (0, 0) and
            // listens to both display-setting and realignable-form messages.
            FormRealigner = new FormRealigner(Screen.GetWorkingArea(new System.Drawing.Point(0, 0)));
            DesignerDisplaySettingsMessageHandler.Subscribe(FormRealigner);
            RealignableFormMessageHandler.Subscribe(FormRealigner);

            var debugString = "Studio start params: ";
            // Only the number of arguments is logged, not their values.
            Logger.Log(debugString + parameters.Length);
            var secureStorage = new SecureStorage();
            var installationChoice = new SecureStorageInstallationChoice(secureStorage);
            // The same installationChoice object is passed to the application controller later.
            var installation = installationChoice.Read();
            // Each of these switches maps the installation to one endpoint. A value outside the
            // four named cases throws InvalidOperationException before any client is built.
            var baseUrl = installation switch
            {
                Installation.Trunk => "https://trunk.build.studio-dev.example/admin/application",
                Installation.QA => "https://qa.build.studio-dev.example/admin/application",
                Installation.Stage => "https://stage.build.studio-dev.example/admin/application",
                Installation.Live => "https://build.studio.example/admin/application",
                _ => throw new InvalidOperationException(),
            };
            var baseVersionUrl = installation switch
            {
                Installation.Trunk => "https://trunk.build.studio-dev.example/admin/version",
                Installation.QA => "https://qa.build.studio-dev.example/admin/version",
                Installation.Stage => "https://stage.build.studio-dev.example/admin/version",
                Installation.Live => "https://build.studio.example/admin/version",
                _ => throw new InvalidOperationException(),
            };

            var securityUrl = installation switch
            {
                Installation.Trunk => "https://trunk.build.studio-dev.example/admin/security",
                Installation.QA => "https://qa.build.studio-dev.example/admin/security",
                Installation.Stage => "https://stage.build.studio-dev.example/admin/security",
                Installation.Live => "https://build.studio.example/admin/security",
                _ => throw new InvalidOperationException(),
            };

            var organizationUrl = installation switch
            {
                Installation.Trunk => "https://trunk.build.studio-dev.example/admin/organization",
                Installation.QA => "https://qa.build.studio-dev.example/admin/organization",
                Installation.Stage => "https://stage.build.studio-dev.example/admin/organization",
                Installation.Live => "https://build.studio.example/admin/organization",
                _ => throw new InvalidOperationException(),
            };

            var baseVariablesUrl = installation switch
            {
                Installation.Trunk => "https://trunk.build.studio-dev.example/admin/variables",
                Installation.QA => "https://qa.build.studio-dev.example/admin/variables",
                Installation.Stage => "https://stage.build.studio-dev.example/admin/variables",
                Installation.Live => "https://build.studio.example/admin/variables",
                _ => throw new InvalidOperationException(),
            };

            // ELBERIX_CLOUD_HOST (e.g. http://127.0.0.1:5080, the cloud service stand-in) sends every service
            // call and the sign-in to that host, each URL keeping its path; unset, the URLs above are used.
            var cloudHost = Environment.GetEnvironmentVariable("ELBERIX_CLOUD_HOST");
            // Keeps only the path of each URL and trims a trailing slash from the host, so host H/
            // with path /admin/version becomes H/admin/version rather than H//admin/version. With
            // the variable unset or empty, the URL passes through unchanged.
            string AtCloudHost(string url) => string.IsNullOrEmpty(cloudHost) ? url : cloudHost.TrimEnd('/') + new Uri(url).AbsolutePath;
            baseUrl = AtCloudHost(baseUrl);
            baseVersionUrl = AtCloudHost(baseVersionUrl);
            securityUrl = AtCloudHost(securityUrl);
            organizationUrl = AtCloudHost(organizationUrl);
            baseVariablesUrl = AtCloudHost(baseVariablesUrl);

            // Example: Stage gives "Stage_new"; with an override host, "_" plus its authority
            // (host and any non-default port) is appended.
            var secureStorageKey = installation.ToString();
            secureStorageKey += "_new";
            // Tokens of a stand-in host are kept apart from the installation's own.
            if (!string.IsNullOrEmpty(cloudHost))
                secureStorageKey += "_" + new Uri(cloudHost).Authority;

            // HubTokenUpdater receives the override host, or null when none is set; tokens are
            // stored in secure storage under the key built above, through the WithCache wrapper.
            var tokenProvider = new TokenProvider(
                new HubTokenUpdater(installation, string.IsNullOrEmpty(cloudHost) ? null : cloudHost),
                new SecureTokenStorage(secureStorage, secureStorageKey).WithCache());

            // Both this client and the connector client take GetBearerToken as a delegate, so they
            // get tokens from the one provider and its storage key. Each client gets its own
            // HttpClient.
            var apiClient = new StudioApiClient(
                baseUrl,
                baseVersionUrl,
                securityUrl,
                organizationUrl,
                baseVariablesUrl,
                new HttpClient(),
                tokenProvider.GetBearerToken
            );

            // Both state managers wrap the same API client.
            var componentStateManager = new ComponentStateManager(apiClient);
            var variableStateManager = new VariableStateManager(apiClient);

            var adminConnectorUrl = installation switch
            {
                Installation.Trunk => "https://trunk.build.studio-dev.example/admin/admin-connector",
                Installation.QA => "https://qa.build.studio-dev.example/admin/admin-connector",
                Installation.Stage => "https://stage.build.studio-dev.example/admin/admin-connector",
                Installation.Live => "https://build.studio.example/admin/admin-connector",
                _ => throw new InvalidOperationException(),
            };

            // Unlike the admin endpoints, this address is used as is; AtCloudHost is not applied
            // to it.
            var flowAppUrl = installation switch
            {
                Installation.Trunk => "https://trunk.app.studio-dev.example",
                Installation.QA => "https://qa.app.studio-dev.example",
                Installation.Stage => "https://stage.app.studio-dev.example",
                Installation.Live => "https://app.studio.example",
                _ => throw new InvalidOperationException(),
            };

            // The connector endpoint goes through AtCloudHost here, when the client is built,
            // rather than with the other rewrites above.
            var adminConnectorNameClient = new ConnectorApiClient(
                AtCloudHost(adminConnectorUrl),
                new HttpClient(),
                tokenProvider.GetBearerToken
            );

            // Autosave folder under the user's temp path, handed to the controller.
            var tempDir = Path.Combine(Path.GetTempPath(), "FlowConnectAutoSave");

            var appController = new ApplicationController2(apiClient, adminConnectorNameClient, componentStateManager,
                variableStateManager, flowAppUrl, installationChoice, tempDir, tokenProvider);

            // Control passes to the controller with the raw arguments; Main ends when Run returns.
            appController.Run(parameters);
        }

        /// <summary>
        /// Publishes a fresh DesignerDisplaySettings as a Change message through the handler that
        /// Main resolves after the bootstrapper.
        /// </summary>
        private static void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            var message = new Message<DesignerDisplaySettings>(new DesignerDisplaySettings(), MessageChangeType.Change);
            DesignerDisplaySettingsMessageHandler.Publish(message);
        }
    }
}
