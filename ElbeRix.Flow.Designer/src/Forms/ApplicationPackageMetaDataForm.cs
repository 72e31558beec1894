/*
 * Edits one shared application package: its name, a read-only identifier, its icon and background
 * colour, and the entries of its metadata dictionary. The constructor wires the Save button and
 * subscribes the form to the message handler, and the form unsubscribes when it closes. Callers
 * must then await Init, which reloads the theme, binds the icon controls and builds one property
 * grid row per metadata entry. Every editor writes straight into the shared object or its
 * dictionary as the user types or selects. Save copies colour and icon into the dictionary,
 * persists the whole configuration, publishes a change message and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Controls.TypeControls.SimpleTypes;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Designer.Attributes;
using ElbeRix.Flow.Designer.MessagePassing;
using ElbeRix.Flow.Designer.Model;
using ApplicationMetaDataListValues = ElbeRix.Flow.Designer.Model.ApplicationMetaDataListValues;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Framework.DotNet.Extensions;

namespace ElbeRix.Flow.Designer.Forms
{
	public partial class ApplicationPackageMetaDataForm : Form, IMessageListener<SharedApplicationPackageBasic>
	{
		/// <summary>
		/// Used both to publish change messages and to keep this form subscribed as a listener from
		/// construction until FormClosed.
		/// </summary>
		private readonly IMessageHandler<SharedApplicationPackageBasic> messageHandler;

		public ApplicationPackageMetaDataForm(SharedApplicationPackageBasic sharedApplicationPackageBasic,
			ApplicationPackageConfigurationPresenter applicationPackagePresenter,
			IMessageHandler<SharedApplicationPackageBasic> messageHandler,
			BrandingPresenter brandingPresenter)
		{
			// Must run first because the later wiring uses controls that this call creates.
			InitializeComponent();
			SharedApplicationPackageBasic = sharedApplicationPackageBasic;
			ApplicationPackagePresenter = applicationPackagePresenter;
			BrandingPresenter = brandingPresenter;

			this.messageHandler = messageHandler;
			// From here on MessageReceived can fire, even before Init has run.
			this.messageHandler.Subscribe(this);
			

			// Click handlers return void, so this lambda is async void. It awaits the save before
			// the form closes.
			okButton.Click += async (s, e) => await OnOkButton_Click();
			// Closing by any route, Save, Cancel or the window frame, removes the subscription.
			FormClosed += (s, e) => Unsubscribe(s, e);

		}

		/// <summary>
		/// init is changed from ctor to Init-method to support async load etc.
		/// </summary>
		public async Task Init()
		{
			// Reloads the theme first so later colour lookups use the current theme. Failures are
			// only shown in a message box, and Init carries on.
			await ReloadActiveTheme();

			// Without a package only the theme is reloaded and the grid stays empty.
			if (SharedApplicationPackageBasic == null)
				return;

			SharedApplicationPackageBasic.BackroundColorIndexChanged += OnBackroundColorIndexChanged;
			
			// The icon control pushes index changes into the model here.
			// OnBackroundColorIndexChanged carries model changes back to the control.
			iconAndBackgroundControl.BackroundColorIndexChanged += () =>
			{
				SharedApplicationPackageBasic.BackgroundColorIndex = iconAndBackgroundControl.BackgroundColorIndex;
			};

			// Clearing first keeps Add from binding the same property twice, which WinForms
			// rejects. Bind does the same when the form loads.
			workflowIcon.DataBindings.Clear();
			workflowIcon.DataBindings.Add("ImageString", SharedApplicationPackageBasic, "ImageString");

			iconAndBackgroundControl.DataBindings.Clear();
			iconAndBackgroundControl.DataBindings.Add("IconStringName", SharedApplicationPackageBasic, "ImageString");

			// And add databinding to propagate changes to the model
			iconAndBackgroundControl.IconChanged += (sender, args) =>
			{
				// Notify the bound object about the change
				SharedApplicationPackageBasic.ImageString = iconAndBackgroundControl.IconStringName;
			};
			
			applicationPackageNameLabel.Text = SharedApplicationPackageBasic?.Name;

			// LanguageCodes stays null until this point.
			LanguageCodes = ApplicationPackagePresenter.GetLanguageCodes();

			// Rows come in this order: name, identifier, then one per metadata entry.
			var adapterCollection = new AdapterCollection();
			adapterCollection.Add(new PropertyGridModel(new PropertyGridModelItem()
			{
				Name = FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageBasic).GetProperty(nameof(SharedApplicationPackageBasic.Name))),
				Control = CreateNameTextBoxEditor(SharedApplicationPackageBasic.Name),
				Category = SharedFriendlyCategoryAttributeHelper.GetPropertyValue(typeof(SharedApplicationPackageBasic).GetProperty(nameof(SharedApplicationPackageBasic.Name)))
			}));

			adapterCollection.Add(new PropertyGridModel(new PropertyGridModelItem()
			{
				Name = FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageBasic).GetProperty(nameof(SharedApplicationPackageBasic.Identifier))),
				Control = new TextBoxContainer()
				{
					Text = SharedApplicationPackageBasic.Identifier.ToString(),
					ReadOnly = true
				},
				Category = SharedFriendlyCategoryAttributeHelper.GetPropertyValue(typeof(SharedApplicationPackageBasic).GetProperty(nameof(SharedApplicationPackageBasic.Identifier)))
			}));

			// With no metadata only the name and identifier rows appear.
			var keyValuePair = SharedApplicationPackageBasic?.MetaData?.ApplicationMetaData ?? new Dictionary<string, string>();

			// Enumerates a copy, so writes into the metadata dictionary during editor creation
			// cannot break the loop.
			foreach (var metaData in new Dictionary<string, string>(keyValuePair))
			{
				var isProcessBusinessSegment = metaData.Key == "ProcessBusinessSegment";
				var isCustomerProcess = metaData.Key == "CustomerProcess";

				var readOnly = false;

				bool isPropertyMultilineValue =
					SharedMultilineAttributeHelper.GetPropertyValue(typeof(SharedApplicationPackageMetaDataConsts).GetProperty(metaData.Key));

				var isIconOfShape = metaData.Key == "ImageString";

				// Colour and icon are edited by the icon control, not as text rows.
				// SaveColorAndIconToMetaData writes them back on save.
				if (metaData.Key == "BackgroundColorIndex" || isIconOfShape)
					continue;

				
				// Chooses the editor by key. "CustomerProcess" gets the customer drop-down,
				// "ProcessBusinessSegment" falls to the last branch, and any other key gets a text
				// box.
				if (isProcessBusinessSegment == false 
				    && isCustomerProcess == false)
				{
					// readOnly is false on this path, so only Locked disables these text boxes.
					adapterCollection.Add(new PropertyGridModel(new PropertyGridModelItem()
					{
						Name = FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts).GetProperty(metaData.Key)),
						Control =
							CreateTextBoxEditorForDictItem(metaData.Key, metaData.Value, readOnly, isPropertyMultilineValue, SharedApplicationPackageBasic.Locked),
						Category = SharedFriendlyCategoryAttributeHelper.GetPropertyValue(typeof(SharedApplicationPackageMetaDataConsts).GetProperty(metaData.Key)),
					}));
				}

				else if (isCustomerProcess && isProcessBusinessSegment == false)
				{
					// This drop-down reads the "ProcessBusinessSegment" entry with the indexer, so
					// that key must exist in the dictionary.
					adapterCollection.Add(new PropertyGridModel(new PropertyGridModelItem()
					{
						Name = FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts).GetProperty(metaData.Key)),
						Control =
							CreateCustomerProcessDropDown(SharedApplicationPackageBasic.Locked),
						Category = SharedFriendlyCategoryAttributeHelper.GetPropertyValue(typeof(SharedApplicationPackageMetaDataConsts).GetProperty(metaData.Key)),
					}));
				}

				else
				{
					adapterCollection.Add(new PropertyGridModel(new PropertyGridModelItem()
					{
						Name = FriendlyNameHelper.GetFriendlyName(typeof(SharedApplicationPackageMetaDataConsts).GetProperty(metaData.Key)),
						Control =
							CreateBusinessProcessDropDown(SharedApplicationPackageBasic.Locked),
						Category = SharedFriendlyCategoryAttributeHelper.GetPropertyValue(typeof(SharedApplicationPackageMetaDataConsts).GetProperty(metaData.Key)),
					}));
				}
			}

			// Handing the adapter to the grid is what makes the rows appear.
			amazingPropertyGrid1.PropertyGridAdapter = adapterCollection;
			amazingPropertyGrid1.Focus();
		}

		/// <summary>
		/// Raised by the model. The colour lookup goes through the active theme, and the header and
		/// icon both take the same colour.
		/// </summary>
		private void OnBackroundColorIndexChanged(object sender)
		{
			if (sender is SharedApplicationPackageBasic workflow)
			{
				var color = BrandingPresenter.ActiveTheme.ColorForIndexOrFirstOrEmpty(workflow.BackgroundColorIndex);
				workflowIcon.BackColor = color;
				headerPanel.BackColor = color;

				// Keeps the picker's selection in step with an index that was changed on the
				// model.
				iconAndBackgroundControl.BackgroundColorIndex = workflow.BackgroundColorIndex;
			}
		}

		public SharedApplicationPackageBasic SharedApplicationPackageBasic { get; }

		public ApplicationPackageConfigurationPresenter ApplicationPackagePresenter { get; }

		public BrandingPresenter BrandingPresenter { get; }

		public IEnumerable<string> LanguageCodes { get; private set; }

		#region Properties

		/// <summary>
		/// Each keystroke overwrites the dictionary entry for key. A read-only flag or a locked
		/// package disables the whole container.
		/// </summary>
		private Control CreateTextBoxEditorForDictItem(string key, string value, bool isReadOnly, bool isMultiLine, bool isLocked)
		{
			var control = new TextBoxContainer()
			{
				Text = value
			};

			control.TextBox.TextChanged += (a, b) =>
			{
				SharedApplicationPackageBasic.MetaData.ApplicationMetaData[key] = control.TextBox.Text;
			};

			control.Enabled = isReadOnly == false && isLocked == false;
			control.TextBox.Multiline = isMultiLine;

			return control;
		}

		/// <summary>
		/// Every keystroke updates the header label and the model name and publishes a Change
		/// message, so listeners see the name live. Leaving the box persists the name through the
		/// presenter.
		/// </summary>
		private Control CreateNameTextBoxEditor(string name)
		{
			var control = new TextBoxContainer()
			{
				Text = name
			};

			if (SharedApplicationPackageBasic.Locked)
			{
				control.Enabled = false;
			}
			else
			{
				control.Enabled = true;
			}

			control.TextBox.TextChanged += (a, b) =>
			{
				applicationPackageNameLabel.Text = control.TextBox.Text;
				SharedApplicationPackageBasic.Name = applicationPackageNameLabel.Text;

				// notify everyone that is subscribed to the Workflow that the name has changed
				var message = new Message<SharedApplicationPackageBasic>(SharedApplicationPackageBasic, MessageChangeType.Change);
				messageHandler.Publish(message);
			};

			control.TextBox.Leave += async (a, b) =>
			{
				// A non-empty string from the presenter means the save failed. The label and the
				// model still keep the typed name, because TextChanged already set them.
				var errors = await ApplicationPackagePresenter.SaveApplicationPackageName(SharedApplicationPackageBasic, control.TextBox.Text);
				if (string.IsNullOrEmpty(errors) == false)
				{
					MessageBox.Show(errors, "Error",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					applicationPackageNameLabel.Text = control.TextBox.Text;
				}
			};

			return control;
		}

		#endregion

		#region event handlers

		/// <summary>
		/// Colour and icon go into the dictionary before the save so that they are persisted with
		/// it. Close then raises FormClosed, which unsubscribes the form.
		/// </summary>
		private async Task OnOkButton_Click()
		{
			if (SharedApplicationPackageBasic == null)
			{
				Close();
				return;
			}

			SaveColorAndIconToMetaData();
			await ApplicationPackagePresenter.SaveApplicationPackageBasicConfiguration(SharedApplicationPackageBasic);

			// notify everyone that is subscribed to the Workflow that the name has changed
			var message = new Message<SharedApplicationPackageBasic>(SharedApplicationPackageBasic, MessageChangeType.Change);
			messageHandler.Publish(message);
			Close();
		}
		#endregion

		private void Unsubscribe(object sender, FormClosedEventArgs e)
		{
			messageHandler.Unsubscribe(this);
		}

		private void SaveColorAndIconToMetaData()
		{
			// Skips the copy when there is no dictionary.
			if (SharedApplicationPackageBasic.MetaData?.ApplicationMetaData == null)
				return;
			// The index is stored as decimal text, for example 3 becomes "3".
			SharedApplicationPackageBasic.MetaData.ApplicationMetaData["BackgroundColorIndex"] = SharedApplicationPackageBasic.BackgroundColorIndex.ToString();
			SharedApplicationPackageBasic.MetaData.ApplicationMetaData["ImageString"] = SharedApplicationPackageBasic.ImageString;
		}

		/// <summary>
		/// Options come from the static segment list, each value doubling as its label. A
		/// SelectedValueChanged handler on the first child, cast to EnumControl, rebuilds the
		/// customer process list after each change.
		/// </summary>
		private Control CreateBusinessProcessDropDown(bool isLocked)
		{
			//Data
			var businessSegment = SharedApplicationPackageBasic.MetaData.ApplicationMetaData["ProcessBusinessSegment"];
			var businessSegmentList = ApplicationMetaDataListValues.ProcessBusinessSegmentList.ProcessBusinessSegment;
			var dictionary = new Dictionary<object, string>();
			foreach (var att in businessSegmentList)
			{
				dictionary.Add(att, att);
			}

			//Controls
			var control = new TypeControl();

			control.Bind(typeof(Enum), dictionary,
				(val, script) =>
				{
					// "Not selected" is stored as an empty string, so both read back as "Not
					// selected" at the check below.
					if (val.ToString() == "Not selected")
					{
						SharedApplicationPackageBasic.MetaData.ApplicationMetaData["ProcessBusinessSegment"] = String.Empty;
						return;
					}

					// Any non-string value would be stored as null.
					SharedApplicationPackageBasic.MetaData.ApplicationMetaData["ProcessBusinessSegment"] = val as string;
					

				});

			// An empty, "Not selected" or unknown stored segment is shown as "Not selected". For
			// example, a value absent from the list falls to the first branch.
			if ((string.IsNullOrEmpty(businessSegment)) || businessSegment == "Not selected" || !businessSegmentList.Contains(businessSegment))
			{
				control.SetValue("Not selected", false);
			}
			else
			{
				control.SetValue(businessSegment, true);
			}

			((EnumControl)control.Controls[0]).SelectedValueChanged += ApplicationPackageMetaDataForm_SelectedIndexChanged;
			
			control.Enabled = isLocked == false;

			return control;
		}

		/// <summary>
		/// Kept in CustomerProcessControl so that the segment handler can rebind it later. That
		/// handler therefore needs a CustomerProcess row to have been built first.
		/// </summary>
		private Control CreateCustomerProcessDropDown(bool isLocked)
		{
			CustomerProcessControl = new TypeControl();

			UpdateCustomerProcessDropDown();

			CustomerProcessControl.Enabled = isLocked == false;

			return CustomerProcessControl;
		}

		public TypeControl CustomerProcessControl { get; private set; }

		/// <summary>
		/// Rebuilds the customer choices whenever the business segment selection changes.
		/// </summary>
		private void ApplicationPackageMetaDataForm_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SharedApplicationPackageBasic == null)
				return;

			UpdateCustomerProcessDropDown();
		}

		/// <summary>
		/// Options are "Not selected" plus the customer processes that MetaDataService returns for
		/// the current segment. Binding again replaces the previous options.
		/// </summary>
		private void UpdateCustomerProcessDropDown()
		{
			var businessSegmentsForSelecetedProcess =
				MetaDataService.SelectBusinessSegmentList(SharedApplicationPackageBasic.MetaData.ApplicationMetaData["ProcessBusinessSegment"]);

			var customerProcessInMetaData =
				SharedApplicationPackageBasic.MetaData.ApplicationMetaData["CustomerProcess"];

			var dict = new Dictionary<object, string>()
			{
				{"Not selected", "Not selected"}
			};
			
			foreach (var att in businessSegmentsForSelecetedProcess)
			{
				dict.Add(att, att);
			}

			//Controls
			CustomerProcessControl.Bind(typeof(Enum), dict,
				(val, script) =>
				{
					// Same convention as the segment drop-down: "Not selected" is stored as an
					// empty string.
					if (val.ToString() == "Not selected")
					{
						SharedApplicationPackageBasic.MetaData.ApplicationMetaData["CustomerProcess"] = String.Empty;
						return;
					}

					SharedApplicationPackageBasic.MetaData.ApplicationMetaData["CustomerProcess"] = val as string;
					

				});

			// A stored customer process survives only if the new list still contains it. After a
			// segment switch that drops it, the drop-down shows "Not selected".
			if (string.IsNullOrEmpty(customerProcessInMetaData) ||
			    !businessSegmentsForSelecetedProcess.Contains(customerProcessInMetaData) ||
			    customerProcessInMetaData == "Not selected")
			{
				CustomerProcessControl.SetValue("Not selected", false);
			}
			else
			{
				CustomerProcessControl.SetValue(customerProcessInMetaData, false);
			}
		}

		/// <summary>
		/// Runs when the form first loads. It rebinds the icon and then hands the current colour
		/// index to the icon control.
		/// </summary>
		private async void ApplicationPackageMetaDataForm_Load(object sender, EventArgs e)
		{
			Bind();
			if (SharedApplicationPackageBasic != null)
			{
				await iconAndBackgroundControl.Bind(SharedApplicationPackageBasic.BackgroundColorIndex);
			}
		}

		private void Bind()
		{
			if (SharedApplicationPackageBasic == null)
				return;

			iconAndBackgroundControl.DataBindings.Clear();
			// Repeats the binding from Init, and OnIconChanged below makes the same model write as
			// Init's lambda.
			iconAndBackgroundControl.DataBindings.Add("IconStringName", SharedApplicationPackageBasic, "ImageString");

			// And add databinding to propagate changes to the model
			iconAndBackgroundControl.IconChanged += OnIconChanged;
		}

		private async Task ReloadActiveTheme()
		{
			// Catches every exception so that a theme failure never stops the form from opening.
			try
			{
				await BrandingPresenter.ReloadActiveTheme();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Reload active theme exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void UpdateBackgroundColorIndex()
		{
			SharedApplicationPackageBasic.BackgroundColorIndex = iconAndBackgroundControl.BackgroundColorIndex;
		}

		private void OnIconChanged(object sender, EventArgs args)
		{
			SharedApplicationPackageBasic.ImageString = iconAndBackgroundControl.IconStringName;
		}

		/// <summary>
		/// Only messages about this package, matched by Identifier, update the label and the local
		/// name. Messages about other packages are ignored.
		/// </summary>
		public void MessageReceived(SharedApplicationPackageBasic messageObject, MessageChangeType messageChangeType)
		{
			if (messageObject.Identifier == SharedApplicationPackageBasic.Identifier)
			{
				applicationPackageNameLabel.Text = messageObject.Name;
				SharedApplicationPackageBasic.Name = messageObject.Name;
			}
		}
	}
}
