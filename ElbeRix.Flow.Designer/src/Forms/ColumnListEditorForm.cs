/*
 * Lets the user edit the columns of a data grid. Bind copies the incoming columns into a list box
 * whose rows are edited by GridColumnEditorControl instances, and selecting a row shows that
 * column's configuration in the property grid. The property grid is driven by a reflecting adapter
 * built for the configuration's type, with script editors tokenized against either the outer
 * variable space or a row variable space built from the current columns. A date column (a
 * TextColumnConfiguration with IsDateColumn set) is pinned: it locks the first row, is not removed
 * or moved down, and survives the remove-all action. The window's client size is restored on load
 * and saved on close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.ViewListBox;
using ElbeRix.Coding.FeatureFlags;
using ElbeRix.Flow.Designer.CodeEditor;
using ElbeRix.Flow.Icons;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.GridEditor;
using ElbeRix.Flow.Designer.Scripting;
using ElbeRix.Flow.Designer.StepConfiguration.User.DataGrid;
using ElbeRix.Flow.Designer.Translations;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Flow.Engine.Model.Variables;
using Engine.Scripting2;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Designer.Forms
{
  public partial class ColumnListEditorForm : Form
  {
    /// <summary>
    /// The map-all button toggles between these two captions, depending on whether removable
    /// columns exist; mappAllText matches the caption set at design time.
    /// </summary>
    static string mappAllText = "Add All Columns";
    static string removeAllMappingsText = "Remove All Columns";

    /// <summary>
    /// Members of the source table variable, or an empty collection when no source resolves; used
    /// by the row editors, the row variable space and the add-all action.
    /// </summary>
    IVariableSpace
      sourceColumns;

    string[]
      languageCodes;

    string
      defaultLanguage;

    /// <summary>
    /// Caller's variable space; default value editors tokenize against it rather than against the
    /// row space.
    /// </summary>
    IVariableSpace
      outerVariableSpace;

    TranslationContainer
      translationContainer;

    /// <summary>
    /// When set, the adapters hide the barcode-matching and cell colour properties.
    /// </summary>
    private readonly bool isCalendar;

    IEnvironment<IModule<Symbol>>
      modules;

    /// <summary>
    /// Handlers are attached only outside DesignMode, so the designer never builds row editors or
    /// loads the icon.
    /// </summary>
    public ColumnListEditorForm(bool isCalendar)
    {
      InitializeComponent();
      if (!DesignMode)
      {
        Icon = Icon.FromHandle(((Bitmap)ScriptEditorIcons.TableIcon).GetHicon());
        columnListBox.CreateRow += new EventHandler<ViewListBox.CreateRowEventArgs>(ColumnListBox_CreateRow);
        columnListBox.SelectionChanged += new EventHandler(ColumnListBox_SelectionChanged);
      }
      this.isCalendar = isCalendar;
    }

    void ColumnListEditorForm_OnLoad(object sender, EventArgs e)
    {
      ClientSize = Properties.Settings.Default.ColumnListWindowSize;
    }

    void ColumnListEditorForm_OnFormClosing(object sender, FormClosingEventArgs e)
    {
      // Settings are written only when the size actually changed, so closing an unresized window
      // does not save again.
      if (Properties.Settings.Default.ColumnListWindowSize == ClientSize)
        return;

      Properties.Settings.Default.ColumnListWindowSize = ClientSize;
      Properties.Settings.Default.Save();
    }

    /// <summary>
    /// Row controls created by CreateRow read sourceColumns, languageCodes and defaultLanguage, so
    /// these fields are filled before any row is added.
    /// </summary>
    public void Bind(IEnumerable<Column> columns, IVariableSpace variableSpace, VariableUsage sourceOrNull, IEnumerable<string> languageCodes, string defaultLanguage, IEnvironment<IModule<Symbol>> modules, TranslationContainer translationContainer)
    {
      this.languageCodes = languageCodes.ToArray();
      this.defaultLanguage = defaultLanguage;
      outerVariableSpace = variableSpace;
      this.modules = modules;
      this.translationContainer = translationContainer;
      this.translationContainer = translationContainer;
      // With no source, or a source that does not resolve to a TableVariable, the null-conditional
      // chain yields null and the collection is built from an empty sequence.
      this.sourceColumns = new WorkflowVariableCollection(sourceOrNull?.TryResolveVariableOrNull<TableVariable>(variableSpace)?.Members.Values ?? Enumerable.Empty<WorkflowVariable>());

      foreach (Column column in columns)
      {
        // Any date column among the inputs locks the first row of the list box.
        if (IsDateConfiguration(column))
          columnListBox.LockFirstRow = true;

        // Rows hold clones, so edits stay inside the form until the caller reads Columns.
        columnListBox.Rows.Add(DeepClone.Clone(column));
      }

      if (HasRemovableColumns(columns))
      {
        mapAllColumnsButton.Text = removeAllMappingsText;
      }
    }

    /// <summary>
    /// Example: no columns gives false, a single date column gives false, and a date column plus
    /// one text column gives true, because only the one-column case checks for a date.
    /// </summary>
    private bool HasRemovableColumns(IEnumerable<Column> columns)
    {
      if (columns.Any())
      {
        if ((columns.Count() == 1) && IsDateConfiguration(columns.First()))
        {
          return false;
        }

        return true;
      }

      return false;
    }

    public IEnumerable<Column> Columns
    {
      // Reads the current rows, so it reflects adds, removes and reorders made in the form.
      get { return columnListBox.Rows.Cast<Column>(); }
    }

    void ColumnListBox_CreateRow(object sender, ViewListBox.CreateRowEventArgs e)
    {
      // Each row gets its own editor control bound to that row's column, filling the row through
      // e.Control.
      var control = new GridColumnEditorControl();
      control.Dock = DockStyle.Fill;
      control.Bind((Column)e.Item, sourceColumns, languageCodes, defaultLanguage);
      control.ConfigurationChanged += new EventHandler(RowControl_ConfigurationChanged);
      control.MoveUp += new EventHandler(RowControl_MoveUp);
      control.MoveDown += new EventHandler(RowControl_MoveDown);
      e.Control = control;
    }

    void RowControl_ConfigurationChanged(object sender, EventArgs e)
    {
      // Refreshes the property grid for the selected column, whichever row raised the change.
      ShowProperties(columnListBox.SelectedItem as Column);
    }

    void RowControl_MoveDown(object sender, EventArgs e)
    {
      var column = ((GridColumnEditorControl)sender).Column;

      // A date column stays where it is.
      if (IsDateConfiguration(column))
        return;

      columnListBox.MoveDown(column);
    }

    void RowControl_MoveUp(object sender, EventArgs e)
    {
      var column = ((GridColumnEditorControl)sender).Column;

      var index = columnListBox.Rows.IndexOf(column);
      var firstColumn = columnListBox.Rows[0] as Column;

      // Example: with a date column at index 0, the column at index 1 is refused because index is
      // not above 1 and the first row is a date; the one at index 2 may move up. Without a leading
      // date column every move is passed on.
      if (index > 1 || !IsDateConfiguration(firstColumn))
        columnListBox.MoveUp(((GridColumnEditorControl)sender).Column);
    }

    void ColumnListBox_SelectionChanged(object sender, EventArgs e)
    {
      ShowProperties(columnListBox.SelectedItem as Column);
    }

    void AddColumnButton_Click(object sender, EventArgs e)
    {
      var column = new Column();
      columnListBox.Rows.Add(column);
      // Selecting the new row raises SelectionChanged, which refreshes the property grid.
      columnListBox.SelectedItem = column;
      // A newly added column is removable, so the button switches to its remove caption.
      mapAllColumnsButton.Text = removeAllMappingsText;
    }

    void RemoveColumnButton_Click(object sender, EventArgs e)
    {
      var row = columnListBox.SelectedItem as Column;

      // The selected date column is never removed.
      if (!IsDateConfiguration(row))
        columnListBox.Rows.Remove(row);

      // When only a date column, or nothing, remains, the button offers to add all columns again.
      if (!HasRemovableColumns(columnListBox.Rows.Cast<Column>()))
      {
        mapAllColumnsButton.Text = mappAllText;
      }
    }

    IVariableSpace CreateRowVariableSpace()
    {
      // Built from the current rows on each call, so expressions see columns added or removed
      // since the last call.
      return GridRowVariableSpace.Create(Columns.ToList(), outerVariableSpace, sourceColumns);
    }

    void ShowProperties(Column column)
    {
      // A missing selection or a column without configuration clears the grid.
      if (column?.ConfigurationOrNull == null)
      {
        propertyEditor.PropertyGridAdapter = null;
        return;
      }

      var adapter = CreateAdapter(column.ConfigurationOrNull, isCalendar);
      var rowSpace = CreateRowVariableSpace();

      // Localized string properties get a template editor that sees the row variable space, the
      // languages, the modules and the translations.
      adapter.BeforeDisplayProperty +=
        (s, e) =>
        {
          if (e.PropertyInfo.PropertyType == typeof(DesignerLocalizedString))
          {
            UserStepPropertyGridAdapterHelper.CreateLocalizedTemplateStringControl(
              e,
              adapter,
              rowSpace,
              languageCodes,
              defaultLanguage,
              modules,
              translationContainer);
          }
        };

      propertyEditor.PropertyGridAdapter = adapter;
    }

    ReflectingPropertyGridAdapter CreateAdapter(ColumnConfiguration configuration, bool isCalendar)
    {
      ReflectingPropertyGridAdapter adapter;
      // Value lists and computed columns are checked first; any other configuration is a date
      // adapter only if it is a TextColumnConfiguration with IsDateColumn set.
      if (configuration is ValueListColumnConfiguration)
      {
        adapter = CreateValueListAdapter(configuration as ValueListColumnConfiguration);
      }
      else if (configuration is ComputedColumnConfiguration)
      {
        adapter = CreateComputedAdapter(configuration as ComputedColumnConfiguration);
      }
      else
      {
        var condition = configuration as TextColumnConfiguration;
        adapter = condition != null && condition.IsDateColumn ?
          CreateDateAdapter(configuration as TextColumnConfiguration) : 
          CreateDefaultableColumnAdapter(configuration);
      }

      // In a calendar, MatchWhenScanningBarcode is hidden, looked up on the runtime type of the
      // configuration.
      if (isCalendar && (configuration is ValueListColumnConfiguration))
      {
        adapter.IgnoreProperties.Add(configuration.GetType().GetProperty(nameof(ValueListColumnConfiguration.MatchWhenScanningBarcode)));
      }
      else if (isCalendar && (configuration is TextColumnConfiguration))
      {
        adapter.IgnoreProperties.Add(configuration.GetType().GetProperty(nameof(TextColumnConfiguration.MatchWhenScanningBarcode)));
      }
      else if (isCalendar && (configuration is NumericColumnConfiguration))
      {
        adapter.IgnoreProperties.Add(configuration.GetType().GetProperty(nameof(NumericColumnConfiguration.MatchWhenScanningBarcode)));
      }
      else if (isCalendar && (configuration is ComputedColumnConfiguration))
      {
        adapter.IgnoreProperties.Add(configuration.GetType().GetProperty(nameof(ComputedColumnConfiguration.MatchWhenScanningBarcode)));
      }

      string sizePropertyName = nameof(ColumnConfiguration.Size);
      // Whenever SizeMode changes, the Size item is re-enabled, or disabled when the mode is Fit.
      adapter.RegisterForPropertyChangeNotification(nameof(ColumnConfiguration.SizeMode),
        (x =>
          {
            var sizeItem = adapter.GetItem(configuration.GetType().GetProperty(sizePropertyName));
            propertyEditor.UpdateEnablednessForItem(sizeItem, configuration.SizeMode != ColumnSizeMode.Fit);
          }));

      // IsDateColumn is never shown, so the user cannot turn a column into or out of a date column
      // here.
      adapter.IgnoreProperties.Add(configuration.GetType().GetProperty(nameof(TextColumnConfiguration.IsDateColumn)));

      // Without the resize feature, SizeMode is hidden.
      if (!FeatureSet.Local.HasFeature(FlowFeature.DataGridResize))
        adapter.IgnoreProperties.Add(configuration.GetType().GetProperty(nameof(ColumnConfiguration.SizeMode)));

      // CellColor is hidden when the colour feature is off or the grid is a calendar.
      if (!FeatureSet.Local.HasFeature(FlowFeature.ColorOnGridCell) | isCalendar)
        adapter.IgnoreProperties.Add(configuration.GetType().GetProperty(nameof(ColumnConfiguration.CellColor)));

      return adapter;
    }

    ReflectingPropertyGridAdapter CreateDateAdapter(TextColumnConfiguration configuration)
    {
      // The date column's properties are read-only apart from the default value editor, which
      // tokenizes against the outer space.
      var adapter = new ReflectingPropertyGridAdapter(configuration) { ReadOnly = true };
      var space = CreateRowVariableSpace();
      var defaultValueEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(outerVariableSpace, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(InputColumnConfiguration.DefaultValue));
      adapter.Override(nameof(InputColumnConfiguration.DefaultValue), defaultValueEditor);

      return adapter;
    }

    ReflectingPropertyGridAdapter CreateDefaultableColumnAdapter(ColumnConfiguration configuration)
    {
      var adapter = new ReflectingPropertyGridAdapter(configuration);
      var space = CreateRowVariableSpace();
      // The default value sees only outer variables, while the cell colour expression also sees
      // the row columns.
      var defaultValueEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(outerVariableSpace, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(InputColumnConfiguration.DefaultValue));
      var cellColorEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(space, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(ColumnConfiguration.CellColor));
      adapter.Override(nameof(InputColumnConfiguration.DefaultValue), defaultValueEditor);
      adapter.Override(nameof(ColumnConfiguration.CellColor), cellColorEditor);

      return adapter;
    }

    ReflectingPropertyGridAdapter CreateComputedAdapter(ComputedColumnConfiguration configuration)
    {
      var adapter = new ReflectingPropertyGridAdapter(configuration);
      var space = CreateRowVariableSpace();
      // Both the value expression and the cell colour are tokenized against the row space, so they
      // can refer to other columns of the row.
      var computedValueEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(space, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(ComputedColumnConfiguration.ValueExpression));
      var cellColorEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(space, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(ColumnConfiguration.CellColor));
      computedValueEditor.SupportsFlowScriptPopUp = false;
      adapter.Override(nameof(ComputedColumnConfiguration.ValueExpression), computedValueEditor);
      adapter.Override(nameof(ColumnConfiguration.CellColor), cellColorEditor);

      return adapter;
    }

    ReflectingPropertyGridAdapter CreateValueListAdapter(ValueListColumnConfiguration configuration)
    {
      var adapter = new ReflectingPropertyGridAdapter(configuration);
      // The source expression and cell colour use the row space, while the row text and key
      // editors use the members of the table the source expression returns.
      var outerSpace = CreateRowVariableSpace();
      var rowTextSpace = CreateValueListRowTextSpace(configuration);
      var rowTextEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(rowTextSpace, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(ValueListColumnConfiguration.RowTextExpression));
      var rowKeyEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(rowTextSpace, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(ValueListColumnConfiguration.KeyExpression));
      var sourceRowEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(outerSpace, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(ValueListColumnConfiguration.SourceExpression));
      var cellColorEditor = new CodeEditorControl().ConfigureStandardBehaviour().ConfigureTokenizer(outerSpace, EmptyEnvironment<IModule<Symbol>>.Instance).ConfigureTwoWayBinding(configuration, nameof(ValueListColumnConfiguration.CellColor));
      rowTextEditor.SupportsFlowScriptPopUp = false;
      rowKeyEditor.SupportsFlowScriptPopUp = false;
      sourceRowEditor.SupportsFlowScriptPopUp = false;
      adapter.Override(nameof(ValueListColumnConfiguration.SourceExpression), sourceRowEditor);
      adapter.Override(nameof(ValueListColumnConfiguration.RowTextExpression), rowTextEditor);
      adapter.Override(nameof(ValueListColumnConfiguration.KeyExpression), rowKeyEditor);
      adapter.Override(nameof(ColumnConfiguration.CellColor), cellColorEditor);

      // When typing in the source expression pauses, the row text and key editors are re-tokenized
      // against the table the new expression returns.
      sourceRowEditor.TypingStopped += (s, e) =>
      {
        var updatedRowTextSpace = CreateValueListRowTextSpace(configuration);
        rowTextEditor.ConfigureTokenizer(updatedRowTextSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
        rowKeyEditor.ConfigureTokenizer(updatedRowTextSpace, EmptyEnvironment<IModule<Symbol>>.Instance);
      };

      return adapter;
    }

    IVariableSpace CreateValueListRowTextSpace(ValueListColumnConfiguration configuration)
    {
      var sourceRowVariable = FlowTextTemplateExtensions
        .TryGetReturnVariableOrNull(FlowTextTemplate.Parse(configuration.SourceExpression), CreateRowVariableSpace(), EmptyEnvironment<IModule<Symbol>>.Instance, null);

      // If the source expression does not return a table, the row text and key editors get an
      // empty variable space.
      return sourceRowVariable.IsTable() ? sourceRowVariable.AsTable().ToVariableSubspace() : WorkflowVariableCollection.Empty();
    }

    bool IsDateConfiguration(Column column)
    {
      // A null column, a null configuration or a non-text configuration all count as not a date
      // column.
      return (column?.ConfigurationOrNull as TextColumnConfiguration)?.IsDateColumn ?? false;
    }

    void mapAllColumnsButton_Click(object sender, EventArgs e)
    {
      // If removable columns exist the button acts as remove-all; otherwise it adds one column per
      // source member.
      if (HasRemovableColumns(columnListBox.Rows.Cast<Column>()))
      {
        // Date columns are kept, so a pinned date column survives the clear.
        List<Column> newColumns = columnListBox.Rows.Cast<Column>().Where(column => IsDateConfiguration(column)).ToList();

        columnListBox.Rows.Clear();
        foreach (Column column in newColumns)
        {
          columnListBox.Rows.Add(column);
        }

        mapAllColumnsButton.Text = mappAllText;
      }
      else
      {
        var newColumns = new List<Column>();

        foreach (var column in sourceColumns)
        {
          // RowState, IsSelected and members whose names are not valid variable names are skipped.
          if (column.Name == "RowState" || column.Name == "IsSelected" || !WorkflowVariable.IsValidName(column.Name))
            continue;

          // Simple members get a small, fit-sized, visible text column titled with the member name
          // in every language; other members get a column with no configuration.
          if (column.IsSimple())
          {
            var simple = column.AsSimple();
            newColumns.Add(
              new Column
              {
                OutputName = simple.Name,
                IncludeInOutput = true,
                SourceColumn = new VariableUsage(column.Type, column.Name),
                ConfigurationOrNull = new TextColumnConfiguration
                {
                  Size = ColumnSize.Small,
                  EditableForNew = false,
                  SizeMode = ColumnSizeMode.Fit,
                  Hidden = false,
                  Title = new DesignerLocalizedString(languageCodes, l => simple.Name)
                }
              });
          }
          else
          {
            newColumns.Add(new Column { OutputName = column.Name, IncludeInOutput = true, SourceColumn = new VariableUsage(column.Type, column.Name) });
          }
        }

        mapAllColumnsButton.Text = removeAllMappingsText;
        newColumns.ForEach(col =>
        {
          columnListBox.Rows.Add(col);
        });

        // The first configured new column is selected so its properties appear at once; if none
        // has a configuration, the selection is left alone.
        if (newColumns.Any(col => col.ConfigurationOrNull != null))
          columnListBox.SelectedItem = newColumns.First(col => col.ConfigurationOrNull != null);
      }

    }
  }
}
