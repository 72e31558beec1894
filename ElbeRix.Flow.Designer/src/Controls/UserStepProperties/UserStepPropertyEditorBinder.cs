using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using ElbeRix.Controls.Localization;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.Variable;
using ElbeRix.Flow.Designer.Extensions;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.IconPicker;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration;
using ElbeRix.Flow.Designer.StepConfiguration.User;
using ElbeRix.Flow.Designer.StepConfiguration.User.CalendarView;
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Framework.Localization;
using ElbeRix.Framework.Util;
using Enumerable = System.Linq.Enumerable;
using FeatureFlags = ElbeRix.Coding.FeatureFlags;
using FlowFeature = ElbeRix.Coding.FeatureFlags.FlowFeature;

namespace ElbeRix.Flow.Designer.Controls.UserStepProperties
{
    /// <summary>
    /// Decides which editor control the property grid shows for each property of a user-interaction
    /// step. It also hides properties whose feature flags are off. One binder serves every adapter
    /// it creates, so all editors share the same variable space, languages, connected steps and
    /// dependent-control output.
    /// </summary>
    class UserStepPropertyEditorBinder
    {
        readonly Func<IEnumerable<InstructionBase>> itemsFunc;
        readonly IReadOnlyCollection<ConnectedStepInfo> connectedSteps;
        readonly IMaybe<IVariableSpace> _otherControlOutput;
        private readonly TranslationContainer translationContainer;

        /// <summary>
        /// The languages are copied into an array once, so enumerating LanguageCodes later never
        /// re-runs the caller's sequence. The other arguments are kept as given.
        /// </summary>
        public UserStepPropertyEditorBinder(IVariableSpace variableSpace, Func<IEnumerable<InstructionBase>> itemsFunc, string defaultLanguage, IEnumerable<Language> languages, IReadOnlyCollection<ConnectedStepInfo> connectedSteps, IMaybe<IVariableSpace> otherControlOutput, IEnvironment<IModule<Symbol>> modules, TranslationContainer translationContainer)
        {
            VariableSpace = variableSpace;
            this.itemsFunc = itemsFunc;
            DefaultLanguage = defaultLanguage;
            Languages = languages.ToArray();
            this.connectedSteps = connectedSteps;
            _otherControlOutput = otherControlOutput;
            Modules = modules;
            this.translationContainer = translationContainer;
        }

        public IVariableSpace VariableSpace { get; private set; }
        string DefaultLanguage { get; set; }
        public IEnvironment<IModule<Symbol>> Modules { get; }
        Language[] Languages { get; set; }
        IEnumerable<string> LanguageCodes => Languages.Select(l => l.Code);

        /// <summary>
        /// Builds an adapter for one selected item and attaches the editor selection to
        /// BeforeDisplayProperty. The ignore list is filled before any property is displayed, so
        /// hidden properties never reach the handler. The feature flags are read each time an
        /// adapter is created, not once per binder.
        /// </summary>
        public ReflectingPropertyGridAdapter CreateAdapter(bool includeCurrentScope, object selectedItem, Predicate<string> validatorOrNull = null)
        {
            var adapter = new ReflectingPropertyGridAdapter(selectedItem, validatorOrNull);

            // The blurbs on Calendar are hidden when this flag is absent.
            // CreateBlurbsEditorControl checks the same flag, so a calendar shows a blurbs editor
            // only when the flag is present.
            if (!FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.CalendarBlurbsActivationTemporaryDisabled))
                adapter.IgnoreProperties.Add(typeof(Calendar).GetProperty("Blurbs"));

            if (!FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.DataGridSelectionMode))
                adapter.IgnoreProperties.Add(typeof(GridInstruction).GetProperty("SelectionMode"));

            if (!FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.GridItemStyle))
                adapter.IgnoreProperties.Add(typeof(GridInstruction).GetProperty("ItemStyle"));

            // GridItemStyle is tested twice because ItemStyle is declared separately on
            // GridInstruction and on Calendar, and each needs its own PropertyInfo entry.
            if (!FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.GridItemStyle))
                adapter.IgnoreProperties.Add(typeof(Calendar).GetProperty("ItemStyle"));

            if (!FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.ListSelectionV2))
            {
                adapter.IgnoreProperties.Add(typeof(ListSelection).GetProperty("MatchColumns"));
                adapter.IgnoreProperties.Add(typeof(ListSelection).GetProperty("MatchStrategy"));
            }

            // These two Calendar properties are always hidden, whatever feature flags are set.
            adapter.IgnoreProperties.Add(typeof(Calendar).GetProperty("SelectionMode"));
            adapter.IgnoreProperties.Add(typeof(Calendar).GetProperty("RowHeight"));

            // This looks the property up on the selected item's own type, not a fixed type. When
            // that type has no ImageSize property, GetProperty returns null and null is what gets
            // added to the ignore list.
            if (!FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.ImageSize))
                adapter.IgnoreProperties.Add(selectedItem.GetType().GetProperty("ImageSize"));

            if (!FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.VerbSubtask))
            {
                adapter.IgnoreProperties.Add(typeof(VerbSubTaskItem).GetProperty("Pills"));
                adapter.IgnoreProperties.Add(typeof(VerbSubTaskItem).GetProperty("Target"));
            }

            // The checks run in order and only the first matching else-if branch supplies the
            // editor. The Target check above the chain is separate and does not stop the chain. A
            // string property called Target that also carries a matching attribute can therefore
            // have its control replaced by a later branch. List<Column> returns early and skips
            // everything after it.
            adapter.BeforeDisplayProperty += delegate (object s, ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
            {
                if (e.PropertyInfo.PropertyType == typeof(string) && e.PropertyInfo.Name == "Target")
                    CreateVariableNameTextBox(e, adapter, selectedItem);

                if (e.PropertyInfo.PropertyType == typeof(List<Column>))
                {
                    CreateColumnCollectionControl(e);
                    return;
                }
                if (e.PropertyInfo.PropertyType == typeof(DesignerVariableUsage) && IsDataSetReferenceAttribute.IsPropertyDataSetReference(e.PropertyInfo))
                {
                    CreateVariableBrowserControl(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(string) && IsDataSetColumnAttribute.IsDataSetColumnReference(e.PropertyInfo))
                {
                    CreateVariableBrowserForDataSetColumn(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(string) && IsGridColumnReferenceAttribute.IsGridColumnReference(e.PropertyInfo))
                {
                    CreateVariableBrowserForGridColumnReference(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(VariableOrExpression) && VariableOrExpressionAttribute.IsVariableOrExpressionReference(e.PropertyInfo))
                {
                    // A property marked DependentControlAttribute reads variables from the other
                    // control's output. When there is no such output, the binder's own variable
                    // space is used instead.
                    IVariableSpace sourceScope = e.PropertyInfo.GetCustomAttributes(true).Any(x => x is DependentControlAttribute) ? _otherControlOutput.Otherwise(VariableSpace) : VariableSpace;
                    UserStepPropertyGridAdapterHelper.CreateVariableOrExpressionControl(e.Owner, e, adapter, sourceScope);
                }
                else if (EditAsTemplateStringAttribute.ShouldEditAsTemplateString(e.PropertyInfo))
                {
                    IVariableSpace sourceScope = VariableSpace;
                    if (e.PropertyInfo.GetCustomAttributes(true).FirstOrDefault(x => x is DependentControlAttribute) != null)
                    {
                        sourceScope = _otherControlOutput.Otherwise(VariableSpace);
                    }
                    else
                    {
                        // With no DependentControlAttribute on the property itself, the scope can
                        // still come from the property named by VariableStringScopeAttribute.
                        // First throws if the selected item has no property of that name.
                        var customScopeProperty = e.PropertyInfo.GetCustomAttributes(true).FirstOrDefault(x => x is VariableStringScopeAttribute);
                        if (customScopeProperty is VariableStringScopeAttribute attr)
                        {
                            var prop = selectedItem.GetType().GetProperties().First(p => p.Name.Equals(attr.ScopePropertyName));
                            var isDependentControl = prop.GetCustomAttributes(true).Any(x => x is DependentControlAttribute);
                            if (isDependentControl)
                            {
                                sourceScope = _otherControlOutput.Otherwise(VariableSpace);
                            }
                        }
                    }

                    // Grid-column templates see the grid's row variables layered over the scope
                    // chosen above. The owner is cast with as, so a non-grid owner passes null to
                    // GetGridRowVariableSpace.
                    if (e.PropertyInfo.GetCustomAttributes(true).Any(a => a is GridColumnsAttribute))
                    {
                        var grid = e.Owner as GridInstruction;
                        sourceScope = GetGridRowVariableSpace(grid, sourceScope);
                    }
                    UserStepPropertyGridAdapterHelper.CreateCodeEditorControl(selectedItem, e, adapter, sourceScope, _otherControlOutput);
                }
                else if (e.PropertyInfo.PropertyType == typeof(ElbeRix.Flow.Designer.Util.DesignerLocalizedString))
                {
                    CreateTallMultiLanguageStringEditorControl(e, adapter, selectedItem, includeCurrentScope);
                }
                else if (e.PropertyInfo.PropertyType == typeof(string) && e.PropertyInfo.Name == "IconString")
                {
                    CreateIconPicker(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(List<DesignerLocalizedString>))
                {
                    CreateExtendableMultiLanguageStringEditorControl(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(List<SubTaskItemBlurb>))
                {
                    CreateBlurbsEditorControl(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(List<TitleValueLocalizedString>))
                {
                    CreateKeyValueListControl(e, adapter, includeCurrentScope);
                }
                else if (e.PropertyInfo.PropertyType == typeof(SerializableVariableMappingCollection))
                {
                    CreateVariableMappingControl(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(string) && e.PropertyInfo.Name == "RecordVariableName")
                {
                    CreateRecordVariableNameTextBox(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.Name == "MatchColumns")
                {
                    CreateMatchColumnsControl(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.Name == "ExternalAppCallbackKeys")
                {
                    CreateExternalAppCallbackControl(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(SerializableWorkflowVariableCollection))
                {
                    CreateExternalAppVariableMappings(e, adapter, selectedItem);
                }
                else if (e.PropertyInfo.PropertyType == typeof(ArrowReference))
                {
                    CreateArrowPicker(e);
                }
            };

            return adapter;
        }

        /// <summary>
        /// Edits the output variable list as names only. On OK each chosen name is resolved in
        /// VariableSpace, and names that no longer resolve are dropped without notice.
        /// </summary>
        void CreateExternalAppVariableMappings(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var editor = new ColumnCollectionPropertyGridItemControl("No Variables Mapped");

            var outputVariables = (SerializableWorkflowVariableCollection)e.PropertyInfo.GetValue(e.Owner);
            // This name snapshot is taken when the control is built and refreshed after each OK,
            // so every later dialog opens with the value saved by the previous OK.
            var outputVariableMappings = outputVariables.WorkflowVariableCollection.Select(w => w.Name).ToArray();
            editor.ColumnNames = outputVariableMappings;

            editor.EditButtonClicked += (a, b) =>
            {
                using (var form = new OutputVariablesEditorForm())
                {
                    form.SetEditable(true);
                    form.Bind(outputVariableMappings, false, VariableSpace);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        outputVariables = new SerializableWorkflowVariableCollection(new WorkflowVariableCollection(form.SelectedVariables.ToList()?
                            .Select(VariableSpace.GetVariableOrNull)
                            .Where(v => v != null) ?? Enumerable.Empty<WorkflowVariable>()));
                        outputVariableMappings = outputVariables.WorkflowVariableCollection.Select(w => w.Name).ToArray();
                        editor.ColumnNames = outputVariableMappings;
                        e.PropertyInfo.SetValue(e.Owner, outputVariables);
                    }
                }
            };
            e.Control = editor;
        }

        /// <summary>
        /// Only a List&lt;string&gt; value gets an edit handler. A null value or any other type
        /// shows the "No keys" control with a button that does nothing.
        /// </summary>
        void CreateExternalAppCallbackControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var editor = new ColumnCollectionPropertyGridItemControl("No keys");

            if (e.PropertyInfo.GetValue(e.Owner) is List<string> keys)
            {
                editor.ColumnNames = keys;
                editor.EditButtonClicked += (a, b) =>
                {
                    using (var form = new KeysEditorForm())
                    {
                        // The keys are re-read on each click, so the dialog always starts from the
                        // value saved by the previous OK.
                        var oldKeys = (List<string>)e.PropertyInfo.GetValue(e.Owner);
                        form.Bind(oldKeys);
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            var newKeys = form.GetKeys();
                            e.PropertyInfo.SetValue(e.Owner, newKeys);
                            editor.ColumnNames = newKeys;

                            e.Adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
                        }
                    }
                };
            }
            e.Control = editor;
        }

        /// <summary>
        /// Returns the table named by the item's SourceReference, or null. A variable reference is
        /// tried before an expression. The true passed to CanResolve is kept exactly as written. A
        /// null expression string is parsed as an empty template.
        /// </summary>
        TableVariable GetSourceOrNull(object selectedItem, bool isDependent)
        {
            // Throws when the selected item has no SourceReference property, because GetValue is
            // called on null.
            var cValue = selectedItem.GetType().GetProperty("SourceReference").GetValue(selectedItem);
            var target = cValue as VariableOrExpression;

            var sourceScope = isDependent ? _otherControlOutput.Otherwise(VariableSpace) : VariableSpace;

            if (target == null)
            {
                return null;
            }

            if (target.TryGetVariableUsage(out DesignerVariableUsage usage) &&
                sourceScope.CanResolve(usage, true))
            {
                return sourceScope.Resolve<TableVariable>(usage);
            }

            if (target.TryGetExpression(out string line))
            {
                return FlowTextTemplate.Parse(line ?? "")
                    .TryGetReturnVariableOrNull(sourceScope, Modules, null)
                    as TableVariable;
            }
            return null;
        }

        /// <summary>
        /// Edits the list of columns used for matching. When SourceReference changes, chosen
        /// columns that are not simple columns of the new source are removed from the stored list
        /// in place. When the source can no longer be resolved, every chosen column is removed.
        /// </summary>
        void CreateMatchColumnsControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var control = new ColumnCollectionPropertyGridItemControl("No Columns");
            control.EmptyText = "No Columns";
            var isDependent = e.Owner.GetType().GetProperty("SourceReference").GetCustomAttributes(true).Any(x => x is DependentControlAttribute);

            adapter.RegisterForPropertyChangeNotification("SourceReference", (s) =>
            {
                var source = GetSourceOrNull(selectedItem, isDependent);
                var columns = source is null ? Enumerable.Empty<SimpleVariable>() : source.Members.Values.OfType<SimpleVariable>();

                // This runs in place on the property's own list, so it changes the model without a
                // SetValue call. When the value is null a fresh list is used and never stored.
                var columnNames = e.PropertyInfo.GetValue(selectedItem) as List<string> ?? new List<string>();
                columnNames.RemoveAll(c => !columns.Any(x => x.Name == c));
                control.ColumnNames = columnNames;
            });

            control.EditButtonClicked += (s, args) =>
            {
                using (var form = new ScanningColumnListEditorForm())
                {
                    var source = GetSourceOrNull(selectedItem, isDependent);
                    var columns = source is null ? Enumerable.Empty<SimpleVariable>() : source.Members.Values.OfType<SimpleVariable>();

                    var chosenColums = e.PropertyInfo.GetValue(selectedItem) as List<string> ?? new List<string>();
                    form.Bind(columns, chosenColums);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var matchColumns = form.MatchColumns.ToList();
                        e.PropertyInfo.SetValue(selectedItem, matchColumns);
                        control.ColumnNames = matchColumns;
                    }
                }
            };
            control.ColumnNames = e.PropertyInfo.GetValue(selectedItem) as List<string> ?? new List<string>();
            e.Control = control;
        }

        /// <summary>
        /// Both branches do the same thing, for two unrelated item types. Any other item type gets
        /// no control, so the grid falls back to its default editor.
        /// </summary>
        void CreateIconPicker(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            if (selectedItem is ISubTaskItem subTaskItem)
            {
                var editor = new IconPickerSelector();
                editor.Bind(IconChoice.FromString(subTaskItem.IconString), Actually.No<Color>());
                editor.IconChanged += (sender, args) =>
                {
                    subTaskItem.IconString = editor.ChosenIcons().ToString();
                };
                e.Control = editor;
            }
            else if(selectedItem is ExternalAppLauncherInstruction externalAppLauncher)
            {
                var editor = new IconPickerSelector();
                editor.Bind(IconChoice.FromString(externalAppLauncher.IconString), Actually.No<Color>());
                editor.IconChanged += (sender, args) =>
                {
                    externalAppLauncher.IconString = editor.ChosenIcons().ToString();
                };
                e.Control = editor;
            }
        }

        /// <summary>
        /// Rebuilds the mappings from the start parameters when the two disagree. That happens when
        /// either is null, the counts differ, or a parameter has no mapping of the same name. A
        /// rebuild throws away every existing mapping, not just the stale ones. With no start
        /// parameters the result is an empty collection.
        /// </summary>
        void CreateVariableMappingControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var subTask = (ISubTaskItem)selectedItem;

            if (subTask.VariableMappings == null || subTask.StartParameters == null
                || subTask.StartParameters.WorkflowVariableCollection.Count() != subTask.VariableMappings.VariableMappingCollection.Count()
                || !subTask.StartParameters.WorkflowVariableCollection.All(sp => subTask.VariableMappings.VariableMappingCollection.Any(vm => vm.VariableName.Equals(sp.Name))))
            {
                subTask.VariableMappings = new SerializableVariableMappingCollection(new VariableMappingCollection(subTask.StartParameters?.WorkflowVariableCollection.Select(v => VariableMapping.FromWorkflowVariable(v)) ?? Enumerable.Empty<VariableMapping>()));
            }

            var mappings = subTask.VariableMappings.VariableMappingCollection;

            var cs = subTask as CheckListSubTask;

            // For a checklist, the columns of its source table are layered over VariableSpace so
            // mappings can refer to row values. Every other subtask maps against VariableSpace
            // alone.
            var tableVariableSpace = cs?.Source?.VariableUsage?.ResolveVariable(VariableSpace).As<TableVariable>().ToVariableSubspace() ?? null;
            tableVariableSpace = tableVariableSpace is null ? VariableSpace : tableVariableSpace.Chain(VariableSpace);
            e.SubAdapter = new VariableMappingAdapter(mappings, new WorkflowVariableCollection(tableVariableSpace));
        }

        /// <summary>
        /// Calendars and subtasks take separate paths. A calendar gets an editor only when the
        /// blurbs flag is present, and returns with no control otherwise.
        /// </summary>
        void CreateBlurbsEditorControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var editor = new BlurbsEditorControl();

            if (selectedItem is Calendar calendarItem)
            {
                if (FeatureFlags.FeatureSet.Local.HasFeature(FlowFeature.CalendarBlurbsActivationTemporaryDisabled))
                {
                    var value = e.PropertyInfo.GetValue(selectedItem) as List<SubTaskItemBlurb>;
                    editor.Bind(value, DefaultLanguage, WorkflowVariableCollection.Empty(), this.Languages);

                    IVariableSpace varSpace = calendarItem.CreateSelectedDateBlurbSpace(this.VariableSpace);
                    editor.SetVariableSpace(varSpace);

                    UserStepPropertyGridAdapterHelper.UpdateCalendarVariableSpace(e, adapter, varSpace, calendarItem, space => editor.SetVariableSpace(space));
                    e.Control = editor;
                }
                return;
            }

            // Any selected item that is not a Calendar must implement ISubTaskItem, or this cast
            // throws.
            var subTaskItem = (ISubTaskItem)selectedItem;
            var useSubtaskScope = (e.PropertyInfo.GetCustomAttributes(true).FirstOrDefault(a => a is UseSubTaskVariableScopeAttribute ) as UseSubTaskVariableScopeAttribute)?.UseSubtaskScope ?? false;

            // A version change can change the output variables, and a checklist source change
            // changes the row columns. Both recompute the scope the blurbs can use.
            adapter.RegisterForPropertyChangeNotification("VersionIdentifier", (x) => SetBlurbsVariableSpace(editor, subTaskItem, useSubtaskScope));

            var checklistSubtask = subTaskItem as CheckListSubTask;
            if (checklistSubtask != null)
                adapter.RegisterForPropertyChangeNotification("Source", (x) => SetBlurbsVariableSpace(editor, checklistSubtask, useSubtaskScope));

            List<SubTaskItemBlurb> blurbs = e.PropertyInfo.GetValue(selectedItem) as List<SubTaskItemBlurb>;

            editor.Bind(blurbs, DefaultLanguage, subTaskItem.OutputVariableCollection != null ? subTaskItem.OutputVariableCollection.WorkflowVariableCollection : WorkflowVariableCollection.Empty(), this.Languages);
            SetBlurbsVariableSpace(editor, subTaskItem, useSubtaskScope);
            e.Control = editor;
        }

        /// <summary>
        /// Lets the user pick one connected step. The choice is stored as a new ArrowReference
        /// holding only the arrow id. Clearing the selection stores null.
        /// </summary>
        void CreateArrowPicker(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
        {
            var arrowRef = e.PropertyInfo.GetValue(e.Owner) as ArrowReference;
            var control = new ConnectedStepPickerControl();
            control.Bind(connectedSteps,
                Actually.IfNotNull(connectedSteps.FirstOrDefault(cs => cs.ArrowId == arrowRef?.ArrowId)),
                selection => e.PropertyInfo.SetValue(e.Owner, selection.Select(s => new ArrowReference { ArrowId = s.ArrowId }).Otherwise(() => null)));

            e.Control = control;
        }

        void CreateKeyValueListControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, bool includeCurrentScope)
        {
            var editor = new KvlEditorControl();

            List<TitleValueLocalizedString> lst = e.PropertyInfo.GetValue(e.Owner, null) as List<TitleValueLocalizedString>;
            if (lst != null)
            {
                // An empty list gets one blank title/value row so the editor has something to
                // show. This adds the row to the model's own list, even when the user makes no
                // edit.
                if (!lst.Any())
                {
                    lst.Add(new TitleValueLocalizedString
                    {
                        Title = new DesignerLocalizedString(Languages),
                        Value = new DesignerLocalizedString(Languages)
                    });
                }
            }
            editor.Bind(lst, DefaultLanguage, includeCurrentScope ? VariableSpaceIncludingCurrentItems() : VariableSpace, Languages);
            e.Control = editor;
        }

        /// <summary>
        /// When the checklist source resolves, the blurbs see the source row columns, with the
        /// subtask outputs layered over them only if useSubtaskScope is set. Otherwise they see
        /// only the output variables.
        /// </summary>
        void SetBlurbsVariableSpace(BlurbsEditorControl editor, ISubTaskItem subTaskItem, bool useSubtaskScope)
        {
            var checklistItem = subTaskItem as CheckListSubTask;
            var outputVariables = subTaskItem.OutputVariableCollection != null ? subTaskItem.OutputVariableCollection.WorkflowVariableCollection : WorkflowVariableCollection.Empty();
            if (checklistItem?.Source?.VariableUsage?.CanResolveVariable(VariableSpace) == true)
            {
                var rowSpace = checklistItem.Source?.VariableUsage?.ResolveVariable(VariableSpace).As<TableVariable>().ToVariableSubspace();

                if (useSubtaskScope)
                {
                    editor.SetVariableSpace(outputVariables.Chain(rowSpace));
                }
                else
                {
                    editor.SetVariableSpace(rowSpace);
                }
            }
            else
            {
                editor.SetVariableSpace(outputVariables);
            }
        }

        void CreateExtendableMultiLanguageStringEditorControl(
            ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e,
            ReflectingPropertyGridAdapter adapter,
            object selectedItem)
        {
            var editor = new ExpandableMultiLanguageStringEditorControl();

            List<DesignerLocalizedString> texts = e.PropertyInfo.GetValue(selectedItem) as List<DesignerLocalizedString>;
            IVariableSpace variableSpace = VariableSpace;
            if (selectedItem is OutputSubTaskItem output)
            {
                variableSpace = SetOutputSubtaskVariableSpace(adapter, editor, output, variableSpace);
            }
            else if (selectedItem is VerbSubTaskItem verb)
            {
                variableSpace = SetVerbSubtaskVariableSpace(adapter, editor, verb, variableSpace);
            }
            editor.Bind(texts, DefaultLanguage, variableSpace, Languages);
            e.Control = editor;
        }

        /// <summary>
        /// Target and VersionIdentifier both change the pill variables, so either change recomputes
        /// the scope. The value returned is the scope at the time the control is built.
        /// </summary>
        IVariableSpace SetOutputSubtaskVariableSpace(ReflectingPropertyGridAdapter adapter, ExpandableMultiLanguageStringEditorControl editor, OutputSubTaskItem subTaskItem, IVariableSpace variableSpace)
        {
            Action<object> a = (x) =>
                editor.SetVariableSpace(subTaskItem.PillsVariableSpace(VariableSpace));
            adapter.RegisterForPropertyChangeNotification("Target",
                a);
            adapter.RegisterForPropertyChangeNotification(nameof(ISubTaskItem.VersionIdentifier),
               a);

            variableSpace = subTaskItem.PillsVariableSpace(VariableSpace);

            return variableSpace;
        }

        IVariableSpace SetVerbSubtaskVariableSpace(ReflectingPropertyGridAdapter adapter, ExpandableMultiLanguageStringEditorControl editor, VerbSubTaskItem subTaskItem, IVariableSpace variableSpace)
        {
            Action<object> a = (x) =>
                editor.SetVariableSpace(subTaskItem.PillsVariableSpace(VariableSpace));
            adapter.RegisterForPropertyChangeNotification("Target",
                a);
            adapter.RegisterForPropertyChangeNotification(nameof(ISubTaskItem.VersionIdentifier),
               a);

            variableSpace = subTaskItem.PillsVariableSpace(VariableSpace);

            return variableSpace;
        }

        /// <summary>
        /// Scope rules are applied in order and each one that matches replaces the one before. The
        /// order is: current items, then dependent control, then scope property, then subtask
        /// outputs, then grid columns layered on top. The last match wins.
        /// </summary>
        void CreateTallMultiLanguageStringEditorControl(
            ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e,
            ReflectingPropertyGridAdapter adapter,
            object selectedItem,
            bool includeCurrentScope)
        {
            DesignerLocalizedString text = e.PropertyInfo.GetValue(e.Owner, null) as DesignerLocalizedString;
            IVariableSpace variableSpace = VariableSpace;
            if (includeCurrentScope)
            {
                variableSpace = VariableSpaceIncludingCurrentItems();
            }
            if (e.PropertyInfo.GetCustomAttributes(true).Any((object a) => a is DependentControlAttribute))
            {
                variableSpace = _otherControlOutput.Otherwise(VariableSpace);
            }

            var editor = new LocalizedStringTextBox2();
            editor.BorderStyle = BorderStyle.None;
            editor.WireEvents(translationContainer);

            if (e.PropertyInfo.GetCustomAttributes(true).FirstOrDefault(a => a is VariableStringScopeAttribute) is VariableStringScopeAttribute scopeAttr)
            {
                var isDependentControl = e.Owner.GetType().GetProperty(scopeAttr.ScopePropertyName).GetCustomAttributes(true).Any(x => x is DependentControlAttribute);
                adapter.RegisterForPropertyChangeNotification(scopeAttr.ScopePropertyName, (x) => editor.UpdateVariableSpace(GetScopedVariableSpace(x, isDependentControl)));

                var o = selectedItem.GetType().GetProperties().First(p => p.Name.Equals(scopeAttr.ScopePropertyName)).GetValue(selectedItem);
                variableSpace = GetScopedVariableSpace(o, isDependentControl);
            }


            if (e.PropertyInfo.GetCustomAttributes(true).FirstOrDefault(a => a is UseSubTaskVariableScopeAttribute) is UseSubTaskVariableScopeAttribute useScopeAttr)
            {
                if (useScopeAttr.UseSubtaskScope && selectedItem is ISubTaskItem subTaskItem)
                {
                    // This handler also reassigns the captured variableSpace. The "Columns"
                    // handler further down depends on that value.
                    adapter.RegisterForPropertyChangeNotification("VersionIdentifier", x => {
                        variableSpace = subTaskItem.OutputVariableCollection?.WorkflowVariableCollection ?? WorkflowVariableCollection.Empty();
                        editor.UpdateVariableSpace(variableSpace);
                    });
                    variableSpace = subTaskItem.OutputVariableCollection?.WorkflowVariableCollection ?? WorkflowVariableCollection.Empty();
                }
            }

            if (e.PropertyInfo.GetCustomAttributes(true).Any(a => a is GridColumnsAttribute))
            {
                var calendarItem = selectedItem as Calendar;

                if (calendarItem != null)
                {
                    adapter.RegisterForPropertyChangeNotification("Columns", c =>
                    {
                        var columnNames = GetGridColumnNames(calendarItem);

                        // The cast assumes variableSpace is still the chain built below when this
                        // handler runs. The VersionIdentifier handler above can replace it with a
                        // plain collection, and then this cast throws. Outer is the space before
                        // the columns were added, so column changes replace the column layer
                        // instead of stacking a new one.
                        var baseCollection = ((ChainedVariableSpace)variableSpace).Outer;
                        editor.UpdateVariableSpace(new ChainedVariableSpace(new WorkflowVariableCollection(columnNames), baseCollection));
                    });

                    var columnNames = GetGridColumnNames(calendarItem);

                    variableSpace = new ChainedVariableSpace(new WorkflowVariableCollection(columnNames), variableSpace);
                }
            }

            // A missing value gets a new string for the current languages. An existing value is
            // given the current language codes so all of them can be edited.
            if (text == null)
            {
                text = new DesignerLocalizedString(Languages);
                e.PropertyInfo.SetValue(e.Owner, text);
            }
            else
            {
                text.SetLanguages(Languages.Select(l => l.Code));
            }
            editor.BindTwoWay(LanguageCodes, text, variableSpace, Modules, DefaultLanguage);
            editor.TextChanged += delegate
            {
                adapter.NotifyPropertyValueChanged(e.PropertyInfo, selectedItem);
            };
            e.Control = editor;
        }

        /// <summary>
        /// Turns a scope value into the row space of a table. A variable reference must resolve,
        /// and a string or expression is parsed as a template. When resolution or parsing fails,
        /// the result is EmptyVariableSpace.Instance. When the value is of none of these types or
        /// is empty, the result is an empty collection.
        /// </summary>
        IVariableSpace GetScopedVariableSpace(object o, bool isDependent = false)
        {
            var s = isDependent ? _otherControlOutput.Otherwise(VariableSpace) : VariableSpace;
            if (o is DesignerVariableUsage usage && s.CanResolve(usage, true))
            {
                return s.Resolve<TableVariable>(usage).ToVariableSubspace();
            }
            else if (o is string str)
            {
                return ParseToVariableSpace(s, str);
            }
            else if (o is VariableOrExpression varOrExpr && !varOrExpr.IsEmpty())
            {
                return varOrExpr.Match(usage => s.CanResolve(usage, true) ?
                s.Resolve<TableVariable>(usage).ToVariableSubspace() : EmptyVariableSpace.Instance, expr => ParseToVariableSpace(s, expr));
            }
            return WorkflowVariableCollection.Empty();
        }

        private IVariableSpace ParseToVariableSpace(IVariableSpace space, string text)
        {
            if (FlowTextTemplate.Parse(text).TryGetReturnVariableOrNull(space, Modules, null) is TableVariable variable)
            {
                return variable.ToVariableSubspace();
            }
            return EmptyVariableSpace.Instance;
        }

        /// <summary>
        /// Offers the columns of the table the grid returns. When the grid has no columns, the
        /// browser is empty and unbound. Only the last path segment of the chosen variable is
        /// stored, which is the column name.
        /// </summary>
        void CreateVariableBrowserForGridColumnReference(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var editor = new VariableBrowserControl();
            editor.AllWhite = true;

            IsGridColumnReferenceAttribute attributeInstance = e.PropertyInfo.GetCustomAttributes(true).OfType<IsGridColumnReferenceAttribute>().First();
            IReadOnlyList<Column> columns = (e.Owner.GetType().GetProperty(attributeInstance.ColumnsPropertyName).GetValue(e.Owner)) as IReadOnlyList<Column>;

            string value = e.PropertyInfo.GetValue(selectedItem) as string;


            var grid = (GridInstruction)e.Owner;
            // When the columns change, the existing selection is kept. With no columns, both the
            // variable space and the selection are cleared.
            System.Action<IReadOnlyList<Column>> changeColumns = delegate (IReadOnlyList<Column> newColumns)
            {
                if (newColumns != null && newColumns.Any())
                {
                    editor.Bind(grid.GetReturnedTable(VariableSpace).ToVariableSubspace(), editor.VariableUsage, true);
                }
                else
                {
                    editor.Bind(EmptyVariableSpace.Instance, null, false);
                }
            };

            adapter.RegisterForPropertyChangeNotification(attributeInstance.ColumnsPropertyName, delegate (object newValue)
            {
                changeColumns(newValue as IReadOnlyList<Column>);
            });

            changeColumns(columns);

            // The stored column name is restored only after the first bind, which sets up the
            // column space. Parsing the name alone gives a one-segment usage inside that space.
            if (!string.IsNullOrEmpty(value) && columns != null)
            {
                editor.Bind(grid.GetReturnedTable(VariableSpace).ToVariableSubspace(), VariableUsage.Parse(value), true);
            }

            editor.VariableReferenceChanged += delegate
            {
                e.PropertyInfo.SetValue(e.Owner, editor.VariableUsage?.Path.Last());
                adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
            };
            e.Control = editor;
        }

        /// <summary>
        /// The data-set property named by the attribute may be a plain variable reference or a
        /// variable-or-expression. Any other type, including a missing property, gives an empty
        /// browser.
        /// </summary>
        void CreateVariableBrowserForDataSetColumn(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var editor = new VariableBrowserControl();
            editor.AllWhite = true;

            IsDataSetColumnAttribute attributeInstance = e.PropertyInfo.GetCustomAttributes(true).OfType<IsDataSetColumnAttribute>().First();

            string value = e.PropertyInfo.GetValue(selectedItem) as string;

            PropertyInfo dataSetPropInfo = e.Owner.GetType().GetProperty(attributeInstance.DataSetPropertyName);

            // The property is looked up on selectedItem but was found on e.Owner above. When the
            // named property is missing here, this line throws before the type checks below can
            // run.
            var isDependent = selectedItem.GetType().GetProperty(attributeInstance.DataSetPropertyName).GetCustomAttributes(true).Any(x => x is DependentControlAttribute);

            if (dataSetPropInfo?.PropertyType == typeof(DesignerVariableUsage))
            {
                BindToVariableUsage(e, adapter, attributeInstance, editor, value, dataSetPropInfo.GetValue(e.Owner) as DesignerVariableUsage, isDependent);
            }
            else if (dataSetPropInfo?.PropertyType == typeof(VariableOrExpression))
            {
                BindToVariableOrExpression(e, adapter, attributeInstance, editor, value, dataSetPropInfo.GetValue(e.Owner) as VariableOrExpression, isDependent);
            }
            else
            {
                editor.Bind(WorkflowVariableCollection.Empty());
            }

            editor.VariableReferenceChanged += delegate
            {
                e.PropertyInfo.SetValue(e.Owner, editor.VariableUsage?.Path.Last());
                adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
            };
            e.Control = editor;
        }

        void BindToVariableUsage(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, IsDataSetColumnAttribute attr, VariableBrowserControl editor, string initialColumn, DesignerVariableUsage usage, bool sourceIsDependent)
        {
            IVariableSpace sourceScope = sourceIsDependent ? _otherControlOutput.Otherwise(VariableSpace) : VariableSpace;

            Action<DesignerVariableUsage> changeColumns = delegate (DesignerVariableUsage dataSet)
            {
                if (dataSet?.VariableUsage != null && sourceScope.CanResolve(dataSet.VariableUsage, true))
                {
                    var table = sourceScope.Resolve<TableVariable>(dataSet);
                    editor.Bind(table.ToVariableSubspace(), editor.VariableUsage, true);
                }
                else
                {
                    editor.Bind(WorkflowVariableCollection.Empty());
                }
            };
            adapter.RegisterForPropertyChangeNotification(attr.DataSetPropertyName, delegate (object x)
            {
                changeColumns(x as DesignerVariableUsage);
            });
            changeColumns(usage);

            // The initial column is selected only when the data set resolves. Otherwise the empty
            // space bound by changeColumns stays in place.
            if (!string.IsNullOrEmpty(initialColumn) && usage != null && sourceScope.CanResolve(usage, true))
            {
                editor.Bind(editor.VariableSpace, VariableUsage.Parse(initialColumn), true);
            }
        }

        void BindToVariableOrExpression(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, IsDataSetColumnAttribute attr, VariableBrowserControl editor, string initialColumn, VariableOrExpression variableOrExpression, bool sourceIsDependent)
        {
            IVariableSpace sourceScope = sourceIsDependent ? _otherControlOutput.Otherwise(VariableSpace) : VariableSpace;

            Action<VariableOrExpression> changeColumns = delegate (VariableOrExpression varOrExpr)
            {
                // The scope is worked out again on every change, not taken from the outer
                // variable.
                IVariableSpace sourceScope = sourceIsDependent ? _otherControlOutput.Otherwise(VariableSpace) : VariableSpace;
                if (varOrExpr == null || varOrExpr.IsEmpty() || !varOrExpr.ResolveToTableVariable(sourceScope).TryGetValue(out TableVariable tableVar))
                {
                    editor.Bind(WorkflowVariableCollection.Empty());
                }
                else
                {
                    // A change of data set clears the chosen column, because null is bound as the
                    // selection.
                    editor.Bind(tableVar.ToVariableSubspace(), null);
                }
            };
            adapter.RegisterForPropertyChangeNotification(attr.DataSetPropertyName, delegate (object x)
            {
                changeColumns(x as VariableOrExpression);
            });
            changeColumns(variableOrExpression);

            if (string.IsNullOrEmpty(initialColumn) || variableOrExpression == null || variableOrExpression.IsEmpty())
                return;

            if (variableOrExpression.ResolveToTableVariable(sourceScope).TryGetValue(out TableVariable table))
            {
                editor.Bind(editor.VariableSpace, VariableUsage.Parse(initialColumn), true);
            }
        }

        /// <summary>
        /// Only table variables can be picked. Each change stores a new DesignerVariableUsage, and
        /// clearing the selection stores null.
        /// </summary>
        void CreateVariableBrowserControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var usage = e.PropertyInfo.GetValue(selectedItem) as DesignerVariableUsage;
            var editor = new VariableBrowserControl();
            editor.AllWhite = true;

            IVariableSpace variableSpace = VariableSpace;
            if (e.PropertyInfo.GetCustomAttributes(true).Any(x => x is DependentControlAttribute))
            {
                variableSpace = _otherControlOutput.Otherwise(VariableSpace);
            }
            if (usage != null)
            {
                editor.Bind(variableSpace, usage, true, WorkflowVariable.VariableType.Table);
            }
            else
            {
                editor.Bind(variableSpace, null, true, WorkflowVariable.VariableType.Table);
            }
            editor.VariableReferenceChanged += delegate
            {
                e.PropertyInfo.SetValue(e.Owner, (editor.VariableUsage != null) ? new DesignerVariableUsage(editor.VariableUsage) : null);
                adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
            };
            e.Control = editor;
        }

        /// <summary>
        /// The edit handler casts the owner to GridInstruction. Any owner with a List&lt;Column&gt;
        /// property that is not a grid throws when the button is clicked.
        /// </summary>
        void CreateColumnCollectionControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
        {
            bool isCalendar = e.Owner is Calendar;
            var editor = new ColumnCollectionPropertyGridItemControl("No Columns");

            var columns = e.PropertyInfo.GetValue(e.Owner) as List<Column>;
            if (columns != null)
                editor.ColumnNames = (from c in columns select c.OutputName);

            editor.EditButtonClicked += delegate
            {
                using (ColumnListEditorForm frm = new ColumnListEditorForm(isCalendar))
                {
                    frm.Bind(
                        e.PropertyInfo.GetValue(e.Owner) as List<Column>,
                        VariableSpace,
                        ((GridInstruction)e.Owner).SourceOrNull,
                        Languages.Select(l => l.Code),
                        DefaultLanguage,
                        Modules,
                        translationContainer);
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        var cols = frm.Columns.ToList();
                        e.PropertyInfo.SetValue(e.Owner, cols);
                        editor.ColumnNames = (from c in cols select c.OutputName);
                        e.Adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
                    }
                }
            };
            e.Control = editor;
        }

        /// <summary>
        /// Adds the variables produced by earlier input steps that have a target. Each step sees
        /// the variables added before it, so later steps can build on earlier ones. A step that
        /// throws is skipped, and the rest still run.
        /// </summary>
        WorkflowVariableCollection VariableSpaceIncludingCurrentItems()
        {
            var collection = new WorkflowVariableCollection(VariableSpace);
            foreach (var item in itemsFunc().OfType<InputInstructionBase>().Where(i => !String.IsNullOrEmpty(i.Target)))
            {
                try
                {
                    var variables = item.GetYieldedVariables(collection);
                    collection.AddRange(variables);
                }
                catch (Exception)
                {
                }
            }
            return collection;
        }

        /// <summary>
        /// The selected item must be an InputInstructionBase, or the cast throws. The TextChanged
        /// handler is attached before the initial text is set, so setting that text also writes the
        /// value back once and raises a change notification.
        /// </summary>
        void CreateVariableNameTextBox(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var editor = new VariableNameTextBox();

            var input = (InputInstructionBase)selectedItem;

            // The handler stays subscribed to the model, so the model keeps the editor alive for
            // as long as the model exists.
            input.TargetTypeChanged += (a, b) => { editor.VariableType = input.TargetType; };
            editor.TextChanged += (a, b) =>
            {
                e.PropertyInfo.SetValue(e.Owner, editor.Text);
                adapter.NotifyPropertyValueChanged(e.PropertyInfo, e.Owner);
            };

            editor.Text = e.PropertyInfo.GetValue(selectedItem) as string;
            editor.VariableType = input.TargetType;

            e.Control = (Control)editor;
        }

        void CreateRecordVariableNameTextBox(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, ReflectingPropertyGridAdapter adapter, object selectedItem)
        {
            var editor = new VariableNameTextBox();

            // Unlike the Target box, edits here are stored without raising a property change
            // notification.
            editor.TextChanged += (sender, args) =>
            {
                e.PropertyInfo.SetValue(selectedItem, editor.Text);
            };
            editor.Text = e.PropertyInfo.GetValue(selectedItem) as string;

            editor.VariableType = WorkflowVariable.VariableType.Record;

            e.Control = editor;
        }


        /// <summary>
        /// Finds the Columns property by name, which throws when it is missing or null. Names are
        /// returned only once each, blank names are skipped, and the original order is kept. For
        /// example, the names "A", "", "A", "B" give A, B.
        /// </summary>
        public static IEnumerable<string> GetGridColumnNames(GridInstruction grid)
        {
            return grid
                .GetType()
                .GetProperties()
                .FirstOrDefault(p => p.Name == "Columns")
                .GetValue(grid)
                .Cast<List<Column>>()
                .Where(column => !string.IsNullOrEmpty(column.OutputName))
                .Select(column => column.OutputName)
                .Distinct();
        }

        /// <summary>
        /// Combines the source table's member names (empty when the source is missing or does not
        /// resolve) with the grid's columns. Only columns that have both an output name and a
        /// configuration are included.
        /// </summary>
        public static GridRowVariableSpace GetGridRowVariableSpace(GridInstruction grid, IVariableSpace variableSpace)
        {
            var variables = WorkflowVariableCollection.Empty();


            if (grid.SourceOrNull != null && variableSpace.CanResolve(grid.SourceOrNull, true))
            {
                variables = new WorkflowVariableCollection(
                    variableSpace.Resolve<TableVariable>(grid.SourceOrNull).Members.Keys.Distinct());
            }

            return GridRowVariableSpace.Create(
                grid
                .GetType().GetProperties()
                .FirstOrDefault(p => p.Name == "Columns")
                .GetValue(grid)
                .Cast<List<Column>>()
                .Where(column => !string.IsNullOrEmpty(column.OutputName) && column.ConfigurationOrNull != null)
                .ToList(),
                    variableSpace,
                    variables);
        }
    }
}
