namespace ElbeRix.Flow.Designer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FileOpenHistory {
            get {
                return ((string)(this["FileOpenHistory"]));
            }
            set {
                this["FileOpenHistory"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600, 450")]
        public global::System.Drawing.Size MachineStepWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["MachineStepWindowSize"]));
            }
            set {
                this["MachineStepWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("net.pipe://localhost/ElberixFlowStudioLauncher")]
        public string HostBaseAddress {
            get {
                return ((string)(this["HostBaseAddress"]));
            }
            set {
                this["HostBaseAddress"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1042, 554")]
        public global::System.Drawing.Size UserStepWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["UserStepWindowSize"]));
            }
            set {
                this["UserStepWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UserStepMaximized {
            get {
                return ((bool)(this["UserStepMaximized"]));
            }
            set {
                this["UserStepMaximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MachineStepMaximized {
            get {
                return ((bool)(this["MachineStepMaximized"]));
            }
            set {
                this["MachineStepMaximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point UserStepLocation {
            get {
                return ((global::System.Drawing.Point)(this["UserStepLocation"]));
            }
            set {
                this["UserStepLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point MachineStepLocation {
            get {
                return ((global::System.Drawing.Point)(this["MachineStepLocation"]));
            }
            set {
                this["MachineStepLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("690, 432")]
        public global::System.Drawing.Size AssertionStepWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["AssertionStepWindowSize"]));
            }
            set {
                this["AssertionStepWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AssertionStepMaximized {
            get {
                return ((bool)(this["AssertionStepMaximized"]));
            }
            set {
                this["AssertionStepMaximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point AssertionStepLocation {
            get {
                return ((global::System.Drawing.Point)(this["AssertionStepLocation"]));
            }
            set {
                this["AssertionStepLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("723, 320")]
        public global::System.Drawing.Size AssignmentWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["AssignmentWindowSize"]));
            }
            set {
                this["AssignmentWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point AssignmentLocation {
            get {
                return ((global::System.Drawing.Point)(this["AssignmentLocation"]));
            }
            set {
                this["AssignmentLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("718, 387")]
        public global::System.Drawing.Size TableEditorWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["TableEditorWindowSize"]));
            }
            set {
                this["TableEditorWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool TableEditorMaximized {
            get {
                return ((bool)(this["TableEditorMaximized"]));
            }
            set {
                this["TableEditorMaximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point TableEditorLocation {
            get {
                return ((global::System.Drawing.Point)(this["TableEditorLocation"]));
            }
            set {
                this["TableEditorLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("345, 331")]
        public global::System.Drawing.Size LogPointWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["LogPointWindowSize"]));
            }
            set {
                this["LogPointWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LogPointMaximized {
            get {
                return ((bool)(this["LogPointMaximized"]));
            }
            set {
                this["LogPointMaximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point LogPointLocation {
            get {
                return ((global::System.Drawing.Point)(this["LogPointLocation"]));
            }
            set {
                this["LogPointLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("738, 449")]
        public global::System.Drawing.Size ScriptEditorWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["ScriptEditorWindowSize"]));
            }
            set {
                this["ScriptEditorWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ScriptEditorMaximized {
            get {
                return ((bool)(this["ScriptEditorMaximized"]));
            }
            set {
                this["ScriptEditorMaximized"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point ScriptEditorLocation {
            get {
                return ((global::System.Drawing.Point)(this["ScriptEditorLocation"]));
            }
            set {
                this["ScriptEditorLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("462, 285")]
        public global::System.Drawing.Size CheckPointWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["CheckPointWindowSize"]));
            }
            set {
                this["CheckPointWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point CheckPointLocation {
            get {
                return ((global::System.Drawing.Point)(this["CheckPointLocation"]));
            }
            set {
                this["CheckPointLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("451, 431")]
        public global::System.Drawing.Size IncludedWorkflowStepWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["IncludedWorkflowStepWindowSize"]));
            }
            set {
                this["IncludedWorkflowStepWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point IncludedWorkflowStepLocation {
            get {
                return ((global::System.Drawing.Point)(this["IncludedWorkflowStepLocation"]));
            }
            set {
                this["IncludedWorkflowStepLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("451, 431")]
        public global::System.Drawing.Size OfflineDataWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["OfflineDataWindowSize"]));
            }
            set {
                this["OfflineDataWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point OfflineDataLocation {
            get {
                return ((global::System.Drawing.Point)(this["OfflineDataLocation"]));
            }
            set {
                this["OfflineDataLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("203")]
        public int UserStepLeftSplitterDistance {
            get {
                return ((int)(this["UserStepLeftSplitterDistance"]));
            }
            set {
                this["UserStepLeftSplitterDistance"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("520")]
        public int UserStepRightSplitterDistance {
            get {
                return ((int)(this["UserStepRightSplitterDistance"]));
            }
            set {
                this["UserStepRightSplitterDistance"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("699, 549")]
        public global::System.Drawing.Size ColumnListWindowSize {
            get {
                return ((global::System.Drawing.Size)(this["ColumnListWindowSize"]));
            }
            set {
                this["ColumnListWindowSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point EventEditorLocation {
            get {
                return ((global::System.Drawing.Point)(this["EventEditorLocation"]));
            }
            set {
                this["EventEditorLocation"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://studio-services.example/")]
        public string StudioServicesBaseUrl {
            get {
                return ((string)(this["StudioServicesBaseUrl"]));
            }
            set {
                this["StudioServicesBaseUrl"] = value;
            }
        }
    }
}

namespace ElbeRix.Flow.Designer.Data {
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlInclude(typeof(Item))]
    [XmlInclude(typeof(Arrow))]
    [XmlInclude(typeof(Connector))]
    [XmlInclude(typeof(Label))]
    [XmlInclude(typeof(StepConfiguration.AssignmentConfiguration))]
    [XmlInclude(typeof(StepConfiguration.CheckpointConfiguration))]
    [XmlInclude(typeof(Rules.FlowRuleCollection))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.UserStepExitConfiguration))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.UserInstructionCollection))]
    [XmlInclude(typeof(StepConfiguration.ModuleUsageConfiguration))]
    [XmlInclude(typeof(StepConfiguration.DependentVersionConfiguration))]
    [XmlInclude(typeof(StepConfiguration.ComponentUsageConfiguration))]
    [XmlInclude(typeof(StepConfiguration.SubworkflowConfiguration))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.InstructionBase))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.TextInputInstruction))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.CheckboxInstruction))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.ButtonInstruction))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.ArrowReference))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.NumericInput))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.TablePresentation))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.FileInput))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.Grid))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.FileGalleryInstruction))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.BinaryOptionInstruction))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.ImageSelectionInstruction))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid.GridInstruction))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.CalendarView.Calendar))]
    [XmlInclude(typeof(ElbeRix.Flow.Designer.StepConfiguration.User.SignatureInput))]
    [XmlInclude(typeof(System.Drawing.Icon))]
    [XmlInclude(typeof(StepConfiguration.User.SmallHeader))]
    [XmlInclude(typeof(StepConfiguration.User.StaticTextInstruction))]
    [XmlInclude(typeof(StepConfiguration.User.ListSelection))]
    [XmlInclude(typeof(StepConfiguration.User.MultiListSelection))]
    [XmlInclude(typeof(StepConfiguration.User.MenuSelection))]
    [XmlInclude(typeof(StepConfiguration.User.DatePickerInstruction))]
    [XmlInclude(typeof(StepConfiguration.User.ListPresentationInstruction))]
    [XmlInclude(typeof(StepConfiguration.User.TimePickerInstruction))]
    [XmlInclude(typeof(StepConfiguration.User.LocationInput))]
    [XmlInclude(typeof(StepConfiguration.User.LinkInstruction))]
    [XmlInclude(typeof(StepConfiguration.User.RecordField))]
    [XmlInclude(typeof(StepConfiguration.User.CameraInputInstruction))]
    [XmlInclude(typeof(Annotation))]
    [XmlInclude(typeof(StepConfiguration.MachineStepConfiguration))]
    [XmlInclude(typeof(StepConfiguration.ScriptTaskConfiguration))]
    [XmlInclude(typeof(StepConfiguration.AssertionConfiguration2))]
    [XmlInclude(typeof(StepConfiguration.LogPointConfiguration))]
    [XmlInclude(typeof(StepConfiguration.EventConfiguration))]
    [XmlInclude(typeof(InitialStepConfiguration))]
    [XmlInclude(typeof(StepConfiguration.Rest.RestCallConfiguration))]
    [XmlInclude(typeof(StepConfiguration.TableCreationConfiguration))]
    [XmlInclude(typeof(StepConfiguration.TagConfiguration))]
    [XmlInclude(typeof(StepConfiguration.User.OutputSubTaskItem))]
    [XmlInclude(typeof(StepConfiguration.User.ItemCreationSubTask))]
    [XmlInclude(typeof(StepConfiguration.User.CheckListSubTask))]
    [XmlInclude(typeof(StepConfiguration.User.VerbSubTaskItem))]
    [XmlInclude(typeof(StepConfiguration.TerminateConfiguration))]
    [XmlInclude(typeof(StepConfiguration.SuitcaseConfiguration))]
    [XmlInclude(typeof(StepConfiguration.User.UserStepSouvenirConfiguration))]
    [XmlInclude(typeof(StepConfiguration.User.ImageViewerInstruction))]
    [XmlInclude(typeof(StepConfiguration.User.ExternalAppLauncherInstruction))]
    public class Container {

        public WorkflowHeader Header { get; set; }

        public Base[] Elements { get; set; }
        public SwimLineXml[] SwimLineXmls { get; set; }
        public SwimLanePhaseXml[] SwimLanePhaseXmls { get; set; }
    }

    public class Module {
        public string Name { get; set; }
        public string Source { get; set; }
    }
    public class SerializedPhrase
    {
        public string Key { get; set; }
        public SerializedTranslation[] Translations { get; set; }
    }

    public class SerializedTranslation
    {
        public string Lang { get; set; }
        public string Value { get; set; }
    }

    public class WorkflowHeader {
        public string Id { get; set; }
        public Guid VersionId { get; set; }
        public string[] LanguageCodes { get; set; }
        public string DefaultLanguageCode { get; set; }

        public WorkflowProperties Properties { get; set; }
        public StepConfiguration.SerializableWorkflowVariableCollection PredefinedStartParameters { get; set; }
        public StepConfiguration.SerializableWorkflowVariableCollection StartParameters { get; set; }
        public StepConfiguration.SerializableWorkflowVariableCollection OutputVariableCollection { get; set; }
        public List<WorkflowConfiguration.PublicVariableDefinition> PublicVariables { get; set; }

        public List<string> OutputVariableNames { get; set; }


        public ElbeRix.Flow.Communication.DC.SharedPredefinedWorkflowInput PredefinedWorkflowInput { get; set; }

        public ElbeRix.Flow.Communication.DC.SharedWorkflowOutputType WorkflowOutputType { get; set; }
        public bool UseSQLiteTables { get; set; }
        public List<SerializedPhrase> Phrases { get; set; } = new List<SerializedPhrase>();
    }
    
    public class Base {
        public object Tag { get; set; }
    }

    public class SwimLineXml {
        public int ColorArgb { get; set; }
        public float StartY { get; set; }
        public float EndY { get; set; }
        public string Name { get; set; }
        public List<string> Roles { get; set; }
        public string TypeName { get; set; }
        public int SwimlaneMode { get; set; }
        public bool RunSeedsOffline { get; set; }
    }

    public class SwimLanePhaseXml {
        public float StartX { get; set; }
        public float EndX { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
    }    
     
    public class Connector : Data.Arrow {
        public Connector() {
            Type = Data.ArrowType.Sequence;
        }
    }

    public class Arrow : Data.Base {
        public ArrowType Type { get; set; }
        public string Id { get; set; }
        public string SinkItemId { get; set; }
        public string TargetItemId { get; set; }
        public System.Drawing.PointF[] Joints { get; set; }
        public string Text { get; set; }
        public StepConfiguration.User.SwimlaneSwitchConfiguration SwimlaneSwitchConfig { get; set; }
        public ArrowAttachment[] Attachments { get; set; }
    }

    public class Item : Base {
        public string Id { get; set; }
        public string[] IncomingConnectorIds { get; set; }
        public string[] OutgoingConnectorIds { get; set; }
        public ItemType Type { get; set; }
        public System.Drawing.PointF Location { get; set; }
        public System.Drawing.SizeF Size { get; set; }
        public CanvasItems.ImageItem.ImageItemColor? ItemColor { get; set; }
        public Base[] SubItems { get; set; }
        public Guid Key { get; set; }
    }

    public class Label : Base {
        public string Id { get; set; }
        public string ParentItemId { get; set; }
        public string Text { get; set; }
        public System.Drawing.PointF Location { get; set; }
        public System.Drawing.SizeF Size { get; set; }
    }

    public class Annotation : Base {
        public string Id { get; set; }
        public string Text { get; set; }
        public System.Drawing.PointF Location { get; set; }
        public System.Drawing.SizeF Size { get; set; }
    }

    public class ArrowAttachment : Data.Base {
        public ArrowAttachmentType AttachmentType { get; set; }
        public enum AttachmentPositioning { Default, Absolute }
        public AttachmentPositioning Positioning { get; set; }
        public System.Drawing.PointF Position { get; set; }
    }
}

namespace ElbeRix.Flow.Designer.ModelSerialization {
    public class ContainerSerializer {
        private static readonly System.Xml.Serialization.XmlSerializer serializer;
        static ContainerSerializer() {
            serializer = new System.Xml.Serialization.XmlSerializer(typeof(ElbeRix.Flow.Designer.Data.Container));
            serializer.UnknownElement += new System.Xml.Serialization.XmlElementEventHandler((object s, System.Xml.Serialization.XmlElementEventArgs args) => {
                System.Console.WriteLine("Unknown element during deserialization");
            });
        }

        public string Serialize(ElbeRix.Flow.Designer.Data.Container container) {
            var sb = new System.Text.StringBuilder();


            using (var writer = new System.IO.StringWriter(sb)) {
                serializer.Serialize(writer, container);
            }
            return sb.ToString();
        }

        public ElbeRix.Flow.Designer.Data.Container Deserialize(string data) {
            var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(data), new System.Xml.XmlReaderSettings { CheckCharacters = false, IgnoreWhitespace = false });
            return (ElbeRix.Flow.Designer.Data.Container)serializer.Deserialize(reader);
        }

        public bool CanDeserialize(string data) {
            return serializer.CanDeserialize(new System.Xml.XmlTextReader(new System.IO.StringReader(data)) { XmlResolver = null });
        }
    }
}
