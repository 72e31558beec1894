/*
 * Runs scripts typed in the code editor with the evaluator and shows each printed result in a
 * read-only Scintilla view below the editor. Modules from the main form's module editors, plus a
 * built-in Playground module and the SFTP module, are reloaded into _modules each time the window
 * is activated. The editor looks module names up in that dictionary when it needs them. A result
 * can be saved as a named variable control, and the saved controls feed both the editor's type
 * checking and the variable environment of the next run. Script HTTP requests go through a handler
 * that adds a bearer token for two domains, and a side panel hosts a web view whose selected
 * requests get the same token.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Connectors.FileSystem;
using ElbeRix.Flow.Designer.Connectors.Sftp;
using ElbeRix.Flow.Designer.Hub;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Lib;
using Engine.Scripting2.Lib.Modules.FileSystem;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.FileSystem;
using Engine.Scripting2.Typing;
using Connector.EdgeService.EngineScripting.Sftp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Forms
{
    public class PlaygroundForm : Form
    {
        SciCodeEditorControl _editor;
        ScintillaNET.Scintilla _resultsView;
        /// <summary>
        /// Value of the last run whose result printed successfully; while it is null the save and
        /// copy-type actions do nothing.
        /// </summary>
        Value _lastResult;
        /// <summary>
        /// Editor-facing modules keyed by name; ReloadModules clears and refills it, and the lookup
        /// passed to the editor in the constructor reads it lazily.
        /// </summary>
        Dictionary<string, FlowModule> _modules = new Dictionary<string, FlowModule>();
        FlowModule _playgroundModule;
        /// <summary>
        /// Unlike _modules, this keeps its entries across runs, so the FileSystem and SFTP runtime
        /// modules are built once, on the first run.
        /// </summary>
        readonly MutableDictionaryEnvironment<IModule<Value>> runtimeModules = new MutableDictionaryEnvironment<IModule<Value>>();
        MainForm _mainForm;
        /// <summary>
        /// Set once the web view has been started and never reset; _copilotVisible tracks whether
        /// its panel is currently shown.
        /// </summary>
        bool _copilotStarted;
        bool _copilotVisible;
        readonly InLanguageModule fileSystemModule;
        readonly InLanguageModule sftpModule;
        public PlaygroundForm(MainForm mainForm)
        {
            InitializeComponent();
            _mainForm = mainForm;

            // In the designer the runtime setup is skipped, leaving the readonly module fields and
            // the editor unset.
            if (DesignMode)
                return;

            fileSystemModule = new FileSystemModule(Globals.Instance.ModuleContext);
            sftpModule = new SftpModule(Globals.Instance.ModuleContext);

            // _playgroundModuleSource is a field initializer, so it is already assigned when the
            // constructor body parses it here.
            _playgroundModule = ExpressionParser.Instance.ParseModule("Playground", _playgroundModuleSource, null);

            KeyPreview = true;
            var splitContainer = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            panel.Controls.Add(splitContainer);

            var editor = new SciCodeEditorControl();
            editor.RuntimeCapabilities = RuntimeCapabilities.All;
            // The module lookup is a function environment over _modules, so it sees whatever
            // ReloadModules last stored without rebinding the editor; the Select upcasts each
            // FlowModule to IModule<Symbol>.
            editor.Bind(
                "",
                SciCodeEditorControl.CodeTypes.Program,
                EmptyVariableSpace.Instance,
                mod => mod.Extend(new FuncEnvironment<IModule<Symbol>>(
                    () => _modules.Keys,
                    name => _modules.GetOrNone(name).Select<IModule<Symbol>>(m => m))),
                null);
            editor.Dock = DockStyle.Fill;
            splitContainer.Panel1.Controls.Add(editor);
            _editor = editor;

            _editor.Scintilla.KeyDown += Editor_KeyDown;

            _resultsView = new ScintillaNET.Scintilla
            {
                Dock = DockStyle.Fill
            };
            SetupResultsView();
            // The results view shares Panel2 of this split; runButton_Click removes another
            // control from that panel when a run returns a value.
            splitContainer.Panel2.Controls.Add(_resultsView);
        }

        void ReloadModules()
        {
            // Rebuilt from scratch so removed module editors drop out. The indexer lets a later
            // editor overwrite one with the same name, but Add throws if an editor already used
            // the name Playground or SFTP.
            _modules.Clear();
            foreach (var moduleEditor in _mainForm.AllModuleEditors)
            {
                var module = moduleEditor.GetParsedModule();
                _modules[moduleEditor.ModuleName] = module;
            }
            _modules.Add("Playground", _playgroundModule);
            _modules.Add("SFTP", sftpModule.Module);
        }

        protected override void OnActivated(EventArgs e)
        {
            ReloadModules();
            base.OnActivated(e);
            // Called after the reload so diagnostics are computed against the current modules.
            _editor.CheckForErrors();
        }
        internal TokenProvider TokenProvider { get; set; }


        protected override void OnLoad(EventArgs e)
        {
            Icon = Icon.FromHandle(((Bitmap)new MultiScaleImage("script", 32).GetImageWithSpecifiedSize(16)).GetHicon());

            // The web view panel starts collapsed; copilotButton_Click opens it and starts the
            // page on first use.
            splitContainer1.Panel2Collapsed = true;
            splitContainer1.Panel2.Hide();
        }
        async void StartCopilot()
        {
            // The flag is set before the first await, so a second call while the web view is still
            // being created returns at once.
            if (_copilotStarted)
                return;
            _copilotStarted = true;

            var options = new CoreWebView2EnvironmentOptions(null, null,null,false)
            {
                AllowSingleSignOnUsingOSPrimaryAccount = false
            };
            var dir = Path.Combine(Path.GetTempPath(), "Flow Designer Copilot");
            var webView2Environment = await CoreWebView2Environment.CreateAsync(null, dir, options);

            await coPilotWebView.EnsureCoreWebView2Async(webView2Environment);
            // Only Trunk and Live intercept requests; registering the two endpoints with the
            // filter is what makes WebResourceRequested fire for them.
            if (_mainForm.Installation == Installation.Trunk || _mainForm.Installation == Installation.Live)
            {
                if (_mainForm.Installation == Installation.Trunk)
                {
                    coPilotWebView.CoreWebView2.AddWebResourceRequestedFilter("https://chatbot.ai.elberixdev.net/api/score", CoreWebView2WebResourceContext.All);
                    coPilotWebView.CoreWebView2.AddWebResourceRequestedFilter("https://chatbot.ai.elberixdev.net/api/feedback", CoreWebView2WebResourceContext.All);
                }
                if (_mainForm.Installation == Installation.Live)
                {
                    coPilotWebView.CoreWebView2.AddWebResourceRequestedFilter("https://build.elberix.com/ai/flowscriptchatbot/api/score", CoreWebView2WebResourceContext.All);
                    coPilotWebView.CoreWebView2.AddWebResourceRequestedFilter("https://build.elberix.com/ai/flowscriptchatbot/api/feedback", CoreWebView2WebResourceContext.All);
                }

                coPilotWebView.CoreWebView2.WebResourceRequested += async (obj, args) =>
                {
                    // The deferral holds the request until the token has been awaited and set;
                    // disposing it lets the request continue.
                    using (args.GetDeferral())
                    {
                        var headers = args.Request.Headers;
                        headers.SetHeader("Authorization", "Bearer " + await TokenProvider.GetBearerToken());
                    }
                };
            }

            // Each of the four installations opens its own page; an installation matching none of
            // them navigates nowhere.
            if (_mainForm.Installation == Installation.Trunk)
            {
                coPilotWebView.CoreWebView2.Navigate("https://trunk.copilot.elberixdev.net/designer");
            }
            else if (_mainForm.Installation == Installation.Live)
            {
                coPilotWebView.CoreWebView2.Navigate("https://copilot.elberix.com/designer");
            }
            else if (_mainForm.Installation == Installation.QA)
            {
                coPilotWebView.CoreWebView2.Navigate("https://trunk.copilot.elberixdev.net");
            }
            else if (_mainForm.Installation == Installation.Stage)
            {
                coPilotWebView.CoreWebView2.Navigate("https://copilot.elberix.com/");
            }
        }

        /// <summary>
        /// Ctrl+Return runs the script; the save and copy-type shortcuts work only once a result
        /// exists. The Ctrl+S test does not check Shift, so Ctrl+Shift+S also saves.
        /// </summary>
        void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.Return)
            {
                runButton_Click(sender, e);
                e.Handled = true;
            }
            else if (e.Control && e.KeyCode == Keys.S && _lastResult != null)
            {
                SaveCurrent();
                e.Handled = true;
            }
            else if (e.Control && e.Shift && e.KeyCode == Keys.T && _lastResult != null)
            {
                CopyResultType();
                e.Handled = true;
            }
        }

        void SaveCurrent()
        {
            if (_lastResult == null)
                return;

            var result = _lastResult;

            // The value is captured before the modal dialog, and the type is inferred by
            // re-parsing the printed text and type-checking it with no symbols in scope.
            var program = ExpressionParser.Instance.ParseExpression(_resultsView.Text);
            var checkResult = TypeChecker.Check(program, EmptyEnvironment<Symbol>.Instance, expectedType: null);
            // ToVariable with the placeholder name "_" only serves to get the variable type for
            // the inferred type.
            var type = checkResult.Type.ToVariable("_").Type;

            using (var form = new VariableNameForm { VariableType = type })
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    var varControl = new PlaygroundVariableControl()
                        .Bind(form.VariableName, type, result);
                    // After a discard, as after an add, the editor's variable space is rebuilt
                    // from the remaining controls so type checking matches the saved variables.
                    varControl.Discarded += (_, __) =>
                    {
                        savedVarsLayout.Controls.Remove(varControl);

                        _editor.SetVariableSpace(GetSavedVariableSpace());
                    };
                    savedVarsLayout.Controls.Add(varControl);
                    _editor.SetVariableSpace(GetSavedVariableSpace());
                }
            }
        }

        /// <summary>
        /// Built fresh from the controls, in layout order, on each call; the controls are the only
        /// record of saved variables.
        /// </summary>
        IVariableSpace GetSavedVariableSpace()
        {
            return new WorkflowVariableCollection(savedVarsLayout.Controls
                    .OfType<PlaygroundVariableControl>()
                    .Select(c => c.ToVariable()));
        }

        void SetupResultsView()
        {
            _resultsView.BackColor = SystemColors.ControlLight;
            var bgcolor = Color.WhiteSmoke;
            SciCodeEditorControl.InitSyntaxColoring(_resultsView, bgcolor);
            _resultsView.Scrolling.ScrollBars = ScrollBars.Vertical;
        }

        /// <summary>
        /// Overrides without calling the base method, so the form raises no PreviewKeyDown event.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
        }

        /// <summary>
        /// Hands out HttpClient instances that share one CustomHandler, created on the first
        /// CreateClient call; the name argument is ignored.
        /// </summary>
        private sealed class DefaultHttpClientFactory : IHttpClientFactory, IDisposable
        {
            private readonly Lazy<HttpMessageHandler> _handlerLazy;

            public DefaultHttpClientFactory(TokenProvider tokenProvider)
            {
                TokenProvider = tokenProvider;
                _handlerLazy = new Lazy<HttpMessageHandler>(() =>
                {
                    return new CustomHandler(TokenProvider);
                });
            }
            public TokenProvider TokenProvider { get; }

            /// <summary>
            /// Passing false keeps a disposed client from disposing the shared handler, which only
            /// Dispose below releases.
            /// </summary>
            public HttpClient CreateClient(string name) =>
                new HttpClient(_handlerLazy.Value, false);

            public void Dispose()
            {
                // Skips disposal when no client was ever made, so no handler is created just to be
                // disposed.
                if (_handlerLazy.IsValueCreated)
                {
                    _handlerLazy.Value.Dispose();
                }
            }
        }

        class CustomHandler : HttpClientHandler
        {
            readonly TokenProvider _tokenProvider;

            public CustomHandler(TokenProvider tokenProvider)
            {
                _tokenProvider = tokenProvider;
            }

            static bool IsHostInDomain(string host, string domain)
            {
                // The "." prefix means "api.elberix.com" matches but "xelberix.com" does not.
                return host == domain || host.EndsWith("." + domain);
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (_tokenProvider != null)
                {
                    // A host gets the token if it equals either domain or ends with a dot followed
                    // by it; other hosts, and any request when the provider is null, pass through
                    // unchanged.
                    if (IsHostInDomain(request.RequestUri.Host, "elberixdev.net") || IsHostInDomain(request.RequestUri.Host, "elberix.com"))
                    {
                        // An Authorization header already on the request is kept; the token is
                        // fetched only when there is none.
                        if (!request.Headers.Contains("Authorization"))
                            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await _tokenProvider.GetBearerToken());
                    }
                }
                return await base.SendAsync(request, cancellationToken);
            }
        }

        /// <summary>
        /// Registers missing runtime modules, parses the editor text, binds the saved variables,
        /// evaluates and prints the result; any exception is shown in a message box instead of
        /// escaping this async void handler.
        /// </summary>
        async private void runButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The local only probes for an existing entry; each module is written once and
                // reused by later runs.
                var playgroundModule = runtimeModules.Get("FileSystem");
                if (playgroundModule.IsNone)
                    runtimeModules.Write("FileSystem", fileSystemModule.ToRuntimeModule(FileSystemModuleProvider.Provide));

                playgroundModule = runtimeModules.Get("SFTP");
                if (playgroundModule.IsNone)
                    runtimeModules.Write("SFTP", sftpModule.ToRuntimeModule(new SftpModuleProvider(new PlaygroundSftp()).Provide));

                var program = ExpressionParser.Instance.ParseProgram(_editor.Text);

                // ToDictionary throws if two saved variables share a name, and the catch below
                // reports it.
                var vars = savedVarsLayout.Controls
                    .OfType<PlaygroundVariableControl>()
                    .ToDictionary(c => c.VariableName, c => c.Value);

                var varSpace = new DictionaryEnvironment<Value>(vars, true);

                // A new factory and sender are made for each run and carry the current
                // TokenProvider.
                var httpSender = new DefaultHttpSender(new DefaultHttpClientFactory(TokenProvider));

                var result = await Evaluator.Run(program, varSpace, runtimeModules,
                    RuntimeOptions.Default.WithFileSystem(new PlaygroundFileSystem()).WithHttpSender(httpSender));

                _resultsView.IsReadOnly = false;
                var parent = _resultsView.Parent;
                if (result.TryGetValue(out Value value))
                {
                    // remove all but the results view
                    var other = parent.Controls.OfType<Control>()
                        .FirstOrDefault(c => c != _resultsView);
                    if (other != null)
                        parent.Controls.Remove(other);

                    var printed = await value.ToPrintedExpression(36);
                    if (printed.TryGetValue(out string text))
                    {
                        // _lastResult changes only when printing succeeds; otherwise the previous
                        // result and text stay.
                        _lastResult = value;
                        _resultsView.Text = text;
                        _resultsView.Visible = true;
                    }
                }
                else
                {
                    // _lastResult keeps its previous value in this case.
                    _resultsView.Text = "// No return value";
                }

                _resultsView.IsReadOnly = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                runButton.Enabled = true;
            }
        }

        private void copyTypeOfResultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyResultType();
        }
        void CopyResultType()
        {
            if (_lastResult == null)
                return;
            // As in SaveCurrent, the type comes from re-parsing and checking the printed text; its
            // Name is what goes to the clipboard.
            var program = ExpressionParser.Instance.ParseExpression(_resultsView.Text);
            var checkResult = TypeChecker.Check(program, EmptyEnvironment<Symbol>.Instance, expectedType: null);
            Clipboard.SetText(checkResult.Type.Name);
        }

        private void saveResultToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveCurrent();
        }

        /// <summary>
        /// The first click shows the panel and starts the web view; later clicks only toggle the
        /// panel without restarting it.
        /// </summary>
        private void copilotButton_Click(object sender, EventArgs e)
        {
            if (!_copilotStarted)
            {
                splitContainer1.Panel2Collapsed = false;
                splitContainer1.Panel2.Show();
                _copilotVisible = true;

                StartCopilot();
            }
            else if (!_copilotVisible)
            {
                splitContainer1.Panel2Collapsed = false;
                splitContainer1.Panel2.Show();
                _copilotVisible = true;
            }
            else
            {
                splitContainer1.Panel2Collapsed = true;
                splitContainer1.Panel2.Hide();
                _copilotVisible = false;
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private Panel panel;
        private Button runButton;
        private ToolTip toolTip;
        private FlowLayoutPanel savedVarsLayout;
        private ElbeRix.Controls.DropDownMenuButton dropDownMenuButton1;
        private ContextMenuStrip toolsMenuStrip;
        private ToolStripMenuItem copyTypeOfResultToolStripMenuItem;
        private ToolStripMenuItem saveResultToolStripMenuItem;
        /// <summary>
        /// Panel1 holds the editor area and Panel2 the web view; the editor's own horizontal split
        /// is created separately in the constructor.
        /// </summary>
        private SplitContainer splitContainer1;
        private WebView2 coPilotWebView;
        private Button copilotButton;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaygroundForm));
            this.panel = new System.Windows.Forms.Panel();
            this.runButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.copilotButton = new System.Windows.Forms.Button();
            this.savedVarsLayout = new System.Windows.Forms.FlowLayoutPanel();
            this.toolsMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveResultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyTypeOfResultToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dropDownMenuButton1 = new ElbeRix.Controls.DropDownMenuButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.coPilotWebView = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.toolsMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.coPilotWebView)).BeginInit();
            this.SuspendLayout();
            // 
            // panel
            // 
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(576, 414);
            this.panel.TabIndex = 0;
            // 
            // runButton
            // 
            this.runButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.runButton.FlatAppearance.BorderSize = 0;
            this.runButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.runButton.Image = global::ElbeRix.Flow.Designer.Properties.Resources.playback_play;
            this.runButton.Location = new System.Drawing.Point(760, 2);
            this.runButton.Name = "runButton";
            this.runButton.Size = new System.Drawing.Size(35, 31);
            this.runButton.TabIndex = 1;
            this.toolTip.SetToolTip(this.runButton, "Run (Ctrl + Return)");
            this.runButton.UseVisualStyleBackColor = true;
            this.runButton.Click += new System.EventHandler(this.runButton_Click);
            // 
            // copilotButton
            // 
            this.copilotButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.copilotButton.FlatAppearance.BorderSize = 0;
            this.copilotButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.copilotButton.Image = ((System.Drawing.Image)(resources.GetObject("copilotButton.Image")));
            this.copilotButton.Location = new System.Drawing.Point(674, 2);
            this.copilotButton.Name = "copilotButton";
            this.copilotButton.Size = new System.Drawing.Size(35, 31);
            this.copilotButton.TabIndex = 5;
            this.toolTip.SetToolTip(this.copilotButton, "Toggle FlowScript Copilot");
            this.copilotButton.UseVisualStyleBackColor = true;
            this.copilotButton.Click += new System.EventHandler(this.copilotButton_Click);
            // 
            // savedVarsLayout
            // 
            this.savedVarsLayout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.savedVarsLayout.Location = new System.Drawing.Point(0, 4);
            this.savedVarsLayout.Name = "savedVarsLayout";
            this.savedVarsLayout.Size = new System.Drawing.Size(669, 28);
            this.savedVarsLayout.TabIndex = 2;
            // 
            // toolsMenuStrip
            // 
            this.toolsMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveResultToolStripMenuItem,
            this.copyTypeOfResultToolStripMenuItem});
            this.toolsMenuStrip.Name = "toolsMenuStrip";
            this.toolsMenuStrip.ShowImageMargin = false;
            this.toolsMenuStrip.Size = new System.Drawing.Size(256, 48);
            // 
            // saveResultToolStripMenuItem
            // 
            this.saveResultToolStripMenuItem.Name = "saveResultToolStripMenuItem";
            this.saveResultToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveResultToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.saveResultToolStripMenuItem.Text = "Save Result as Variable...";
            this.saveResultToolStripMenuItem.Click += new System.EventHandler(this.saveResultToolStripMenuItem_Click);
            // 
            // copyTypeOfResultToolStripMenuItem
            // 
            this.copyTypeOfResultToolStripMenuItem.Name = "copyTypeOfResultToolStripMenuItem";
            this.copyTypeOfResultToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift)
                        | System.Windows.Forms.Keys.T)));
            this.copyTypeOfResultToolStripMenuItem.Size = new System.Drawing.Size(255, 22);
            this.copyTypeOfResultToolStripMenuItem.Text = "Copy Inferred Result Type";
            this.copyTypeOfResultToolStripMenuItem.Click += new System.EventHandler(this.copyTypeOfResultToolStripMenuItem_Click);
            // 
            // dropDownMenuButton1
            // 
            this.dropDownMenuButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dropDownMenuButton1.FlatAppearance.BorderSize = 0;
            this.dropDownMenuButton1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.dropDownMenuButton1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dropDownMenuButton1.Image = ((System.Drawing.Image)(resources.GetObject("dropDownMenuButton1.Image")));
            this.dropDownMenuButton1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dropDownMenuButton1.Location = new System.Drawing.Point(717, 2);
            this.dropDownMenuButton1.Menu = this.toolsMenuStrip;
            this.dropDownMenuButton1.Name = "dropDownMenuButton1";
            this.dropDownMenuButton1.Size = new System.Drawing.Size(45, 31);
            this.dropDownMenuButton1.TabIndex = 3;
            this.dropDownMenuButton1.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(0, 37);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panel);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.coPilotWebView);
            this.splitContainer1.Size = new System.Drawing.Size(800, 414);
            this.splitContainer1.SplitterDistance = 576;
            this.splitContainer1.TabIndex = 4;
            // 
            // coPilotWebView
            // 
            this.coPilotWebView.AllowExternalDrop = true;
            this.coPilotWebView.CreationProperties = null;
            this.coPilotWebView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.coPilotWebView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.coPilotWebView.Location = new System.Drawing.Point(0, 0);
            this.coPilotWebView.Name = "coPilotWebView";
            this.coPilotWebView.Size = new System.Drawing.Size(220, 414);
            this.coPilotWebView.TabIndex = 0;
            this.coPilotWebView.ZoomFactor = 1D;
            // 
            // PlaygroundForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.copilotButton);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.dropDownMenuButton1);
            this.Controls.Add(this.savedVarsLayout);
            this.Controls.Add(this.runButton);
            this.Name = "PlaygroundForm";
            this.Text = "FlowScript";
            this.toolsMenuStrip.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.coPilotWebView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        /// <summary>
        /// Source of the built-in Playground module; asTree wraps any value in a record under a
        /// single presentation key.
        /// </summary>
        readonly string _playgroundModuleSource = @"
            
            function asTree(self value: unknown) {
                return { 
                    ""playground.presentation.tree"": value
                }
            }
        ";
    }
}
