/*
 * A dialog for editing a workflow's metadata, made of an icon and background picker above a
 * property grid. Init reads the access flag, process tags, language codes and workflow type on a
 * worker thread, then reloads the branding theme. OnLoad binds the grid through an adapter whose
 * BeforeDisplayProperty event swaps in a custom editor for each special property, and those
 * editors write straight into the presenter's designer model. Save runs the presenter's save under
 * a progress display and sets OK only on success. Closing is held back while unsaved edits are
 * reloaded from the server and the model is reset.
 */
#region Using Directives
using ElbeRix.Controls.TypeControls;
using ElbeRix.Controls.TypeControls.SimpleTypes;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Model;
using ApplicationMetaDataListValues = ElbeRix.Flow.Designer.Model.ApplicationMetaDataListValues;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Flow.Designer.Util;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Framework.DotNet.Extensions;
using ElbeRix.Framework.Localization;
using Elberix.Flow.Studio.Common;
using Engine.Scripting2;
using Engine.Scripting2.Typing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.Localization;
#endregion

namespace ElbeRix.Flow.Designer.Forms
{
  public partial class WorkflowMetaDataSettingsForm: Form
  {
    #region Private variables
    private readonly Image warningImage = ImageManager.GetImage("Images.Icons", "warning.png");
    /// <summary>
    /// One script editor instance serves the ProcessIdTemplate row, so the public properties editor
    /// can refresh the variable space that the template script sees after the variable list
    /// changes.
    /// </summary>
    private readonly ScriptControl ProcessIdTemplateEditor = new ScriptControl()
    {
      BorderStyle = BorderStyle.None
    };
    /// <summary>
    /// Kept in a field so UpdateCustomerProcessDropDown can rebind it when the business segment
    /// changes; it stays null until CreateCustomerProcessDropDown runs.
    /// </summary>
    private TypeControl customProcessControl;
    /// <summary>
    /// IsMonitored as it was when Bind ran; a later false value combined with this true one
    /// triggers the warning icon and the confirmation on save.
    /// </summary>
    private bool wasMonitored;
    private bool closeStarted;
    private bool closeFinished;
    #endregion

    #region Private properties

    /// <summary>
    /// Null in design mode, because the constructor only assigns it outside design mode; Dispose
    /// checks for this.
    /// </summary>
    private ApplicationMetaDataPresenter MetaDataPresenter { get; }

    private BrandingPresenter BrandingPresenter { get; }

    private ProgressService ProgressService { get; }

    /// <summary>
    /// Reads through MetaDataPresenter, so it can only be used once the presenter is set.
    /// </summary>
    private DesignerMetaDataModel DesignerModel
    {
      get { return MetaDataPresenter.Model.DesignerModel; }
    }

    private ApplicationMetaDataModel ApplicationModel
    {
      get { return MetaDataPresenter.Model; }
    }

    /// <summary>
    /// When false, properties marked with LinkAttribute are shown as clickable links instead of
    /// editors; the value is also passed to the grid adapter.
    /// </summary>
    private bool ExtendedWriteAccess { get; set; }

    /// <summary>
    /// These defaults stay in place if Init has not finished before the form loads, giving empty
    /// drop-downs and no extended access.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> EnvironmentProcessTags { get; set; } = Enumerable.Empty<KeyValuePair<string, string>>();

    private IEnumerable<string> LanguageCodes { get; set; } = Enumerable.Empty<string>();

    private string WorkflowType { get; set; } = string.Empty;

    /// <summary>
    /// True only after SaveCurrentAsync reports success; while it is false, closing reloads the
    /// server objects.
    /// </summary>
    public bool SaveResult { get; set; }

    #endregion

    #region Constructor
    public WorkflowMetaDataSettingsForm(ApplicationMetaDataPresenter presenter)
    {
      InitializeComponent();

      if (!DesignMode)
      {
        ProgressService = new ProgressService(this);
        MetaDataPresenter = presenter;
        BrandingPresenter = new BrandingPresenter();

        okButton.Click += async (s, e) => await OnOkButtonClick();
        // The first close is held back until the reload and reset below have finished, then the
        // close is repeated with the original result.
        Closing += async (s, e) =>
        {
          if (closeFinished)
          {
            return;
          }
          // Every close is cancelled until closeFinished is set, including a second close that
          // arrives while the first is still being handled.
          e.Cancel = true;
          if (closeStarted)
          {
            return;
          }
          closeStarted = true;
          // Captured before the cancelled close completes and restored afterwards, so the repeated
          // close carries the result the user chose.
          var result = DialogResult;
          // Yields first, so this close has ended as cancelled before it is repeated.
          await Task.Yield();
          await OnClosing();
          closeFinished = true;
          // For a modal dialog, assigning DialogResult closes it again; a modeless form calls
          // Close, and closeFinished lets that close through.
          if (Modal)
          {
            DialogResult = result;
          }
          else
          {
            Close();
          }
        };
        // Removed again in Dispose so the model holds no handler pointing at a disposed form.
        DesignerModel.BackroundColorIndexChanged += OnBackroundColorIndexChanged;

        // This handles the control-to-model direction; OnBackroundColorIndexChanged handles the
        // model-to-control direction.
        iconAndBackgroundControl.BackroundColorIndexChanged += () => DesignerModel.BackgroundColorIndex = iconAndBackgroundControl.BackgroundColorIndex;
      }
    }

    private void OnBackroundColorIndexChanged(object sender)
    {
      // Senders other than a DesignerMetaDataModel are ignored.
      if (sender is DesignerMetaDataModel model)
      {
        BrandingPresenter.ActiveTheme.ColorForIndexOrFirstOrEmpty(model.BackgroundColorIndex);
        iconAndBackgroundControl.BackgroundColorIndex = model.BackgroundColorIndex;
      }
    }
    #endregion

    #region Public methods

    public async Task Init()
    {
      // The four model reads run off the UI thread; the properties they set are read later by Bind
      // on the UI thread.
      await Task.Run(() =>
      {
        ExtendedWriteAccess = ApplicationModel.GetAllowExtendedWriteAccess();
        EnvironmentProcessTags = ApplicationModel.GetEnvironmentProcessTags();
        LanguageCodes = ApplicationModel.GetLanguageCodes();
        WorkflowType = ApplicationModel.GetWorkflowType();
      });

      // ReloadActiveTheme shows its own errors instead of throwing, so Init still completes if the
      // theme fails to load.
      await ReloadActiveTheme();
    }
    #endregion

    #region Overrides-Form

    /// <summary>
    /// Declared async void, so exceptions from either Bind step are caught here and shown, because
    /// no caller can observe them.
    /// </summary>
    protected override async void OnLoad(EventArgs e)
    {
      try
      {
        base.OnLoad(e);

        Bind();
        await iconAndBackgroundControl.Bind(DesignerModel.BackgroundColorIndex);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Load metadata settings form exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    #endregion

    #region Private methods

    private async Task OnOkButtonClick()
    {
      // Defaults to Yes, so the save goes ahead without a prompt unless monitoring is being
      // switched off; answering No leaves the dialog open with nothing saved.
      var dr = System.Windows.Forms.DialogResult.Yes;
      if (!DesignerModel.IsMonitored && wasMonitored)
      {
        dr = MessageBox.Show("This workflow was previously Monitored. Turn off monitoring and " +
                                       "erase previous monitoring data?", "Warning", MessageBoxButtons.YesNo);
      }
      if (dr == System.Windows.Forms.DialogResult.Yes)
      {
        SaveResult = await ProgressService.ExecuteWithProgress(
          MetaDataPresenter.SaveCurrentAsync());
        // A failed save leaves DialogResult unchanged, so the dialog stays open for another
        // attempt.
        if (SaveResult)
        {
          DialogResult = System.Windows.Forms.DialogResult.OK;
        }
      }
    }

    /// <summary>
    /// The two checks are independent. For example, pressing Cancel without saving gives SaveResult
    /// false and DialogResult Cancel, so the reload is awaited and then the reset runs.
    /// </summary>
    private async Task OnClosing()
    {
      if (!SaveResult)
      {
        await MetaDataPresenter.ReloadServerObjects();
      }

      if (DialogResult != System.Windows.Forms.DialogResult.OK)
      {
        MetaDataPresenter.ResetToCurrentServerObject();
      }
    }
    private void Bind()
    {
      // Existing bindings are cleared before adding, because adding the same property binding
      // twice throws.
      iconAndBackgroundControl.DataBindings.Clear();
      iconAndBackgroundControl.DataBindings.Add("IconStringName", DesignerModel, "ImageString");
      iconAndBackgroundControl.IconChanged += (object sender, EventArgs args) =>
      {
        DesignerModel.ImageString = iconAndBackgroundControl.IconStringName;
      };

      var defaultLanguage = UserSettings.Instance.PrimaryLanguageCode;

      var adapter = new MetaDataReflectingPropertyGridAdapter(DesignerModel, ExtendedWriteAccess, WorkflowType);
      // Checks run in order and the first match wins, so the type check for
      // SharedMultilanguageString comes before any name check. With extended access, linked
      // properties fall through to the remaining checks, and a property that matches nothing keeps
      // the adapter's default control.
      adapter.BeforeDisplayProperty += (s, e) =>
      {
        if (e.PropertyInfo.PropertyType == typeof(SharedMultilanguageString))
        {
          CreateLocalizedTemplateStringControl(e, LanguageCodes, defaultLanguage);
        }
        else if (!ExtendedWriteAccess && e.PropertyInfo.GetCustomAttribute<LinkAttribute>(true) != null)
        {
          CreateLinkLabel(e);
        }
        else if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.PublicProperties))
        {
          CreatePublicPropertiesEditor(e, LanguageCodes, defaultLanguage);
        }
        else if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.ProcessIdTemplate))
        {
          CreateScriptEditor(e);
        }
        else if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.DesignLanguage))
        {
          CreateLanguageDropDown(e);
        }
        else if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.ProcessTags))
        {
          CreateProcessTagsDropDown(e, EnvironmentProcessTags);
        }
        else if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.ProcessBusinessSegment))
        {
          CreateProcessBusinessDropDown(e);
        }
        else if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.CustomerProcess))
        {
          CreateCustomerProcessDropDown(e);
        }
      };

      adapter.RegisterForPropertyChangeNotification(nameof(DesignerMetaDataModel.IsMonitored), _ =>
      {
        // First throws if the adapter created no IsMonitored item.
        var isMonitoredItem = adapter.CreatedItems
          .First(i => i.PropertyInfo.Name == nameof(DesignerMetaDataModel.IsMonitored));

        if (!DesignerModel.IsMonitored && wasMonitored)
        {
          propertyGrid.UpdateImageForItem(isMonitoredItem, warningImage);
          propertyGrid.UpdateTooltipForItem(isMonitoredItem, "This workflow was previously Monitored. " +
            "Deselecting the Monitoring option will erase previous monitoring data.");
        }
        else
        {
          propertyGrid.UpdateImageForItem(isMonitoredItem, null);
          propertyGrid.UpdateTooltipForItem(isMonitoredItem, null);
        }
      });

      // Recorded after the notification is registered and before any user edit, so it holds the
      // stored state.
      wasMonitored = DesignerModel.IsMonitored;

      propertyGrid.PropertyGridAdapter = adapter;
    }

    private void CreatePublicPropertiesEditor(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, IEnumerable<string> languageCodes, string defaultLanguageCode)
    {
      var editor = new ColumnCollectionPropertyGridItemControl("No Columns");
      // A missing or differently typed value gives null, and the column list is then empty.
      var publicProperties = e.PropertyInfo.GetValue(e.Owner) as List<SharedPublicPropertyDescription>;
      editor.EmptyText = "No Variables";
      editor.ColumnNames = publicProperties?.Select(p => p.VariableName) ?? Enumerable.Empty<string>();
      editor.EditButtonClicked += (a, b) =>
      {
        using(var editForm = new PublicVariablesEditorForm())
        {
          // The list is read again on each click, so every edit starts from the most recently
          // applied list and not from the list seen when the row was built.
          editForm.Bind(e.PropertyInfo.GetValue(e.Owner) as List<SharedPublicPropertyDescription>, languageCodes, defaultLanguageCode);
          // Cancelling the edit form leaves the model, the column names and the script variable
          // space unchanged.
          if (editForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          {
            var list = editForm.PublicPropertyDescriptions.ToList();
            e.PropertyInfo.SetValue(e.Owner, list);
            editor.ColumnNames = list.Select(p => p.VariableName);
            ProcessIdTemplateEditor.VariableSpace = CalculatePublicPropertyVariableSpace();
          }
        }
      };

      e.Control = editor;
    }

    private void CreateScriptEditor(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
    {
      var templateString = e.PropertyInfo.GetValue(e.Owner) as string;
      // Every change writes the whole ScriptText back to the model property.
      ProcessIdTemplateEditor.Bind(CalculatePublicPropertyVariableSpace(), (v, s) =>
      {
        e.PropertyInfo.SetValue(e.Owner, ProcessIdTemplateEditor.ScriptText);
      });
      // A null template is shown as an empty script.
      ProcessIdTemplateEditor.SetValue(templateString ?? string.Empty, false);
      e.Control = ProcessIdTemplateEditor;
    }

    private void CreateLocalizedTemplateStringControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, IEnumerable<string> languageCodes, string defaultLanguage)
    {
      var sharedLocString = e.PropertyInfo.GetValue(e.Owner, null) as SharedMultilanguageString;
      var localizedString = new DesignerLocalizedString(sharedLocString);
      var locStringControl = new LocalizedStringTextBox { BorderStyle = BorderStyle.None };
      // An empty variable space and environment are passed, so this text box offers no variables.
      locStringControl.BindTwoWay(languageCodes, localizedString, EmptyVariableSpace.Instance, EmptyEnvironment<IModule<Symbol>>.Instance, defaultLanguage, false);
      locStringControl.TextChanged += (s, e2) =>
      {
        // Each keystroke converts the whole localized string back and stores it, and the
        // application name and short description also notify the header.
        e.PropertyInfo.SetValue(e.Owner, localizedString.ToSharedMultilanguageString());
        if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.ApplicationName))
        {
          DesignerModel.HeaderLabelChanged();
        }
        else if (e.PropertyInfo.Name == nameof(DesignerMetaDataModel.ApplicationShortDescription))
        {
          DesignerModel.HeaderDescChanged();
        }
      };
      e.Control = locStringControl;
    }

    private void CreateLinkLabel(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
    {
      // Read from DesignerModel rather than e.Owner, and captured once, so the click opens the
      // text shown when the row was built.
      var link = (string)e.PropertyInfo.GetValue(DesignerModel);
      var linkLabel = new LinkLabel
      {
        Text = link,
        Dock = DockStyle.Fill,
        Enabled = true,
        TextAlign = ContentAlignment.MiddleLeft,
        Font = new Font("Segoe UI", 8F, FontStyle.Regular)
      };

      linkLabel.LinkClicked += (object sender, LinkLabelLinkClickedEventArgs args) =>
      {
        System.Diagnostics.Process.Start(link);
      };

      e.Control = linkLabel;
    }

    private void CreateLanguageDropDown(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
    {
      var tc = new TypeControl();
      // Items are the Language objects themselves, shown by name; a selection stores only the
      // language code.
      tc.Bind(typeof(Enum), Language.AllLanguages.ToDictionary(l => (object)l, l => l.Name), (val, script) =>
      {
        DesignerModel.DesignLanguage = ((Language)val).Code;
      });
      // The code comparison ignores case; if no language matches, FirstOrDefault passes null as
      // the initial value.
      tc.SetValue(Language.AllLanguages.FirstOrDefault(l => l.Code.Equals(DesignerModel.DesignLanguage, StringComparison.OrdinalIgnoreCase)), false);
      e.Control = tc;
    }

    private void CreateProcessTagsDropDown(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, IEnumerable<KeyValuePair<string, string>> environmentProcessTags)
    {
      var tc = new TypeControl();
      // Tag keys are the stored values and tag values are the displayed text; ToDictionary throws
      // if two tags share a key.
      tc.Bind(typeof(Enum), environmentProcessTags.ToDictionary(kvp => (object)kvp.Key, kvp => kvp.Value), (val, script) =>
      {
        DesignerModel.ProcessTags = val as string;
      });
      tc.SetValue(DesignerModel.ProcessTags, false);
      e.Control = tc;
    }

    private void CreateProcessBusinessDropDown(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
    {
      var list = ApplicationMetaDataListValues.ProcessBusinessSegmentList.ProcessBusinessSegment;
      var tablePb = new Dictionary<object, string> { };
      foreach (var c in list)
      {
        // Each segment string is both key and display text, so a repeated segment makes Add throw.
        tablePb.Add(c, c);
      }

      var tc = new TypeControl();
      tc.Bind(typeof(Enum), tablePb, (val, script) =>
      {
        DesignerModel.ProcessBusinessSegment = val as string;
        // After each selection, the inner EnumControl's SelectedValueChanged is hooked so that a
        // later segment change rebuilds the customer process list.
        var c = (EnumControl)tc.Controls[0];
        c.SelectedValueChanged += WorkflowMetaDataSettingsForm_SelectedIndexChanged;
      });

      // The starting value depends on CustomerProcess, not on the stored segment: with no customer
      // process, the segment shows Not selected even if one is stored.
      if (string.IsNullOrEmpty(DesignerModel.CustomerProcess) || DesignerModel.CustomerProcess == "Not selected")
      {
        tc.SetValue("Not selected", true);
      }
      else
      {
        tc.SetValue(DesignerModel.ProcessBusinessSegment, true);
      }
      e.Control = tc;
    }

    private void WorkflowMetaDataSettingsForm_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateCustomerProcessDropDown();
    }

    private void CreateCustomerProcessDropDown(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e)
    {
      var allList = MetaDataService.SelectBusinessSegmentList(DesignerModel.ProcessBusinessSegment);
      // Created before UpdateCustomerProcessDropDown runs, because that method binds and sets this
      // field's control.
      customProcessControl = new TypeControl();
      UpdateCustomerProcessDropDown();
      e.Control = customProcessControl;
    }

    private void UpdateCustomerProcessDropDown()
    {
      var allList = MetaDataService.SelectBusinessSegmentList(DesignerModel.ProcessBusinessSegment);
      var processBussinessTable = new Dictionary<object, string> { };
      // Added first as the top entry; if the service also returns Not selected, the later Add
      // throws.
      processBussinessTable.Add("Not selected", "Not selected");
      foreach (var c in allList)
      {
        processBussinessTable.Add(c, c);
      }

      customProcessControl.Bind(typeof(Enum), processBussinessTable, (val, script) =>
      {
        if (val.ToString() == "Not selected")
        {
          // Choosing Not selected stores an empty string, which the checks below and the segment
          // drop-down treat the same as Not selected.
          DesignerModel.CustomerProcess = string.Empty;
        }
        else
        {
          DesignerModel.CustomerProcess = val as string;
        }
      });

      // A customer process missing from the current segment's list is shown as Not selected. For
      // example, a stored process X with a new segment whose list lacks X shows Not selected.
      if (string.IsNullOrEmpty(DesignerModel.CustomerProcess) ||
        DesignerModel.CustomerProcess == "Not selected" ||
        !allList.Contains(DesignerModel.CustomerProcess))
      {
        customProcessControl.SetValue("Not selected", false);
      }
      else
      {
        customProcessControl.SetValue(DesignerModel.CustomerProcess, false);
      }
    }

    private WorkflowVariableCollection CalculatePublicPropertyVariableSpace()
    {
      // A null PublicProperties list gives an empty variable collection instead of throwing.
      var names = DesignerModel.PublicProperties?.Select(v => v.VariableName) ?? Enumerable.Empty<string>();
      return new WorkflowVariableCollection(names);
    }

    private async Task ReloadActiveTheme()
    {
      try
      {
        await BrandingPresenter.ReloadActiveTheme();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Reload active theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    #endregion

    #region Overrides

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      // DesignerModel is only safe to read when the presenter was set, which means outside design
      // mode.
      if (disposing && MetaDataPresenter != null)
      {
        DesignerModel.BackroundColorIndexChanged -= OnBackroundColorIndexChanged;
      }
      base.Dispose(disposing);
    }
    #endregion
  }
}
