/*
 * Shows and edits one connector configuration in an admin property grid. The public Reload
 * converts the shared configuration into a designer model and treats it as new when Species is
 * empty. The private Reload then fetches the species list, picks the species matching both Species
 * and ConnectorService, and builds a reflecting grid adapter. Its BeforeDisplayProperty handler
 * swaps in custom controls or nested adapters for the Name, Species, ConnectorServiceName and
 * Configuration rows. Picking another species writes back into the model and rebuilds the grid.
 * Save persists the model and, for new configurations, reloads from what was saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Elberix.Flow.Studio.Common;
using ElbeRix.Controls;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Cryptography;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Connector.UI.PropertyGrid;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Properties;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
	public class AdminDetailsConnectorConfiguration : AdminDetailsGridView
	{
		/// <summary>
		/// Checked once in the private Reload, after the awaited species fetch and before the grid
		/// adapter is replaced, so a cancelled view leaves the grid as it was.
		/// </summary>
		private readonly CancellationToken _cancellationToken;
		public AdminDetailsConnectorConfiguration(CancellationToken cancellationToken)
		{
			_cancellationToken = cancellationToken;
			amazingPropertyGrid.MinLabelWidth = 120;
		}
		
		/// <summary>
		/// Raised only after the user confirms an unregister and the call has completed, so the
		/// host can clear this details view.
		/// </summary>
		public event EventHandler ClearDetails;

		/// <summary>
		/// Working copy that every grid row edits. The public Reload replaces it; species selection
		/// and the configuration adapters change it in place.
		/// </summary>
		private DesignerConnectorConfiguration ConnectorConfiguration { get; set; }
		/// <summary>
		/// Set from the loaded configuration. It decides whether Name and Species are editable,
		/// whether an unlicensed species disables Save, and whether Save reloads afterwards.
		/// </summary>
		private bool IsNew { get; set; }

		public async Task Reload(SharedConnectorConfiguration connectorConfiguration)
		{
			ConnectorConfiguration = DesignerConnectorConfiguration.FromShared(connectorConfiguration);
			// For example, a configuration loaded with Species null or "" counts as new; one
			// loaded with "database" does not.
			IsNew = string.IsNullOrEmpty(ConnectorConfiguration.Species);

			if (IsNew)
			{
				// A new configuration starts as "database". If no species pairs "database" with
				// the current ConnectorService, the private Reload returns early and the grid is
				// not rebuilt.
				ConnectorConfiguration.Species = "database";
			}
			await Reload();
		}

		/// <summary>
		/// Shared 26-pixel white row container for the custom row controls built below.
		/// </summary>
		private Panel GetRowPanel()
		{
			return new Panel() { BackColor = Color.White, Height = 26 };
		}

		/// <summary>
		/// Rebuilds the whole grid from ConnectorConfiguration. It runs on each public Reload and
		/// again after every species selection in the popup.
		/// </summary>
		private async Task Reload()
		{
			var adapter = new SortedReflectingPropertyGridAdapter(ConnectorConfiguration, new List<string>(){ "Name", "Type", "Connector service", "Configuration" });

			List<SharedConnectorSpecies> species;
			// Fetched under the progress service on every rebuild; the same list feeds the species
			// popup and the value lookup for plain configuration keys.
			species = await ProgressService.ExecuteWithProgress(Presenter.GetConnectorSpecies());

			// Both fields must match. For example, two "database" entries served by different
			// connector services are told apart by ConnectorService.
			SharedConnectorSpecies connSpecies = species.FirstOrDefault(s =>
				s.Species == ConnectorConfiguration.Species && s.ConnectorService == ConnectorConfiguration.ConnectorService);
			if (connSpecies == null)
			{
				// With no matching species, nothing below runs: Save stays as it was and the
				// previous grid adapter remains attached.
				return;
			}

			// Created once per rebuild and captured by two handlers: the credential test writes
			// its result here, and any configuration value change clears it.
			var labelConnectStatus = new Label() { Dock = DockStyle.Fill, AutoSize = false, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(2, 0, 0, 0), Font = new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0) };

			ConnectorConfiguration.ConnectorService = connSpecies.ConnectorService;

			// An existing configuration whose species is not licensed cannot be saved; new ones
			// are not blocked here.
			if (!IsNew && !connSpecies.IsLicensed)
			{
				buttonSave.Enabled = false;
			}
			// The connector service name row, with its nested service details, only appears for
			// connector-service configurations.
			if (!ConnectorConfiguration.IsConnectorService)
			{
				adapter.IgnoreProperties.Add(typeof(DesignerConnectorConfiguration).GetProperty("ConnectorServiceName"));
			}
			// Identifiers and authentication fields are never shown as grid rows.
			adapter.IgnoreProperties.Add(typeof(DesignerConnectorConfiguration).GetProperty("Id"));
			adapter.IgnoreProperties.Add(typeof(DesignerConnectorConfiguration).GetProperty("ConnectorService"));
			adapter.IgnoreProperties.Add(typeof(DesignerConnectorConfiguration).GetProperty("RequiresAuthentication"));
			adapter.IgnoreProperties.Add(typeof(DesignerConnectorConfiguration).GetProperty("ClientAuthDefinition"));
			adapter.IgnoreProperties.Add(typeof(DesignerConnectorConfiguration).GetProperty("ClientAuthDefinitionType"));
			// Called per property before it is displayed. Setting e.Control replaces the row's
			// editor; setting e.SubAdapter nests another grid under the row. Properties not named
			// here keep the default rendering.
			adapter.BeforeDisplayProperty += (s, e) =>
			{
				if (e.PropertyInfo.Name == "Name")
				{
					TypeControl tc = new TypeControl();
					// The callback stores the edit. Null becomes an empty name, and an unchanged
					// value returns without notifying. Any other value is stored and reported to
					// the outer adapter so the grid registers the change.
					tc.Bind(typeof(string), null, (val, script) =>
					{
						
						if (val == null)
						{
							ConnectorConfiguration.Name = string.Empty;
							return;
						}
						if (ConnectorConfiguration.Name == val.ToString())
						{
							return;
						}
						ConnectorConfiguration.Name = val as string;
						e.Adapter.OnPropertyChanged(null, val);						
					});
					tc.SetValue(ConnectorConfiguration.Name, false);
					tc.Padding = new Padding(1, 3, 3, 3);
					// The name can only be typed for a new configuration.
					tc.Enabled = this.IsNew;
					e.Control = tc;
				}

				if (e.PropertyInfo.Name == "Species")
				{
					// The species picker is disabled for existing configurations, so their species
					// cannot change.
					Panel p = GetSpeciesPanel(species, connSpecies);
					p.Enabled = this.IsNew;
					e.Control = p;
				}

				if (e.PropertyInfo.Name == "ConnectorServiceName")
				{
					var panel = GetRowPanel();
					panel.Controls.Add(new Label()
					{
						Font =
							new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Bold,
								System.Drawing.GraphicsUnit.Point, ((byte) (0))),
						ForeColor = Color.Gray,
						Dock = DockStyle.Fill,
						AutoSize = false,
						TextAlign = ContentAlignment.MiddleLeft,
						Padding = new Padding(2, 0, 0, 0),
						Text = ConnectorConfiguration.ConnectorServiceName
					});

					e.Control = panel;
					// The display handler is synchronous, so the service details are fetched by
					// blocking on the task before the nested grid is built.
					var serviceTask = Presenter.GetConnectorServiceAsync(ConnectorConfiguration.ConnectorService.Value);
					serviceTask.Wait();
					var serviceDetails = DesignerConnectorService.FromShared(serviceTask.Result);
					Label labelLastContact = new Label()
					{
						ForeColor = Color.Gray,
						Dock = DockStyle.Fill,
						AutoSize = false,
						TextAlign = ContentAlignment.MiddleLeft,
						Padding = new Padding(2, 0, 0, 0)
					};

					// Read-only nested grid of the connector service's details, with the three
					// listed properties passed to the sorted adapter.
					var serviceAdapter = new SortedReflectingPropertyGridAdapter(serviceDetails, new List<string>(){ "Description", "Version", "LastContact" });
					serviceAdapter.IgnoreProperties.Add(typeof(ElbeRix.Flow.Designer.Model.DesignerConnectorService).GetProperty("Id"));
					serviceAdapter.IgnoreProperties.Add(typeof(ElbeRix.Flow.Designer.Model.DesignerConnectorService).GetProperty("DisplayName"));
					// The CanTestCredentials row only exists when the service can test
					// credentials; its row is then replaced by the test button panel.
					if (!serviceDetails.CanTestCredentials)
					{
						serviceAdapter.IgnoreProperties.Add(typeof(ElbeRix.Flow.Designer.Model.DesignerConnectorService).GetProperty("CanTestCredentials"));
					}
					serviceAdapter.ReadOnly = true;

					serviceAdapter.BeforeDisplayProperty += (o, args) =>
					{
						if (args.PropertyInfo.Name == "CanTestCredentials")
						{
							var testPanel = this.GetRowPanel();
							var testButton = new TextOnlyButton()
							{
								ActiveForeColor = Color.FromArgb(0, 0, 64),
								DisabledForeColor = Color.LightGray,
								DrawLines = false,
								ForeColor = Color.Gray,
								HoverForeColor = Color.FromArgb(0, 192, 192),
								SelectedTab = false,
								Size = new System.Drawing.Size(80, 23),
								Text = "TRY TO CONNECT",
								Dock = DockStyle.Right,
								Font =
									new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Bold,
										System.Drawing.GraphicsUnit.Point, ((byte) (0)))
							};
							
							// Each configuration key is parsed as a Guid. Connector-service
							// configurations store their keys as key Id strings, and only they
							// show this button. A key that is not a Guid would make Guid.Parse
							// throw.
							testButton.Click += async (sender2, args2) =>
							{
								Dictionary<Guid, string> credentials = this.ConnectorConfiguration.Configuration.ToDictionary(
									k => Guid.Parse(k.Key), k=> k.Value);	
									
								// A saved configuration is tested by its own Id; an unsaved one,
								// whose Id is null, falls back to the connector service Id.
								var response = await ProgressService.ExecuteWithProgress(
									Presenter.TestCredentials(ConnectorConfiguration.Id ?? ConnectorConfiguration.ConnectorService.Value,
										credentials));
								
								// Whenever the response carries a message, its text is shown and
								// the colour follows ResultType; Success is not consulted. For
								// example, a Failed result with message "timeout" shows "timeout"
								// in red.
								if (!string.IsNullOrEmpty(response?.Message))
								{
									labelConnectStatus.Text = response.Message;
									
									switch (response.ResultType)
									{
										case SharedConnectorTestResultType.AuthenticationRequired:
											labelConnectStatus.ForeColor = Color.OrangeRed;
											break;
										case SharedConnectorTestResultType.Failed:
											labelConnectStatus.ForeColor = Color.Red;
											break;
										case SharedConnectorTestResultType.Success:
											labelConnectStatus.ForeColor = Color.DarkGreen;
											break;
										case SharedConnectorTestResultType.Unsupported:
											labelConnectStatus.ForeColor = Color.DarkOrange;
											break;
										case SharedConnectorTestResultType.Reauthenticated:
											labelConnectStatus.ForeColor = Color.DarkGreen;
											break;
											default:
											labelConnectStatus.ForeColor = Color.Red;
											break;
									}
									
									return;
								}
								
								// Reached only when there is no message, so one of the two fixed
								// texts is shown. A null response counts as a failure.
								if (response != null && response.Success)
								{
									labelConnectStatus.Text = !string.IsNullOrEmpty(response.Message) ? response.Message : "Successfully connected to remote system";
									labelConnectStatus.ForeColor = Color.DarkGreen;
								}
								else
								{
									labelConnectStatus.Text = !string.IsNullOrEmpty(response?.Message) ? response.Message : "Could not connect to remote system";
									labelConnectStatus.ForeColor = Color.DarkRed;
								}


							};
							// The button is added after the fill-docked label so it takes the
							// right edge first and the label fills the rest of the row.
							testPanel.Controls.Add(labelConnectStatus); 
							testPanel.Controls.Add(testButton);
							args.Control = testPanel;
						}
						if (args.PropertyInfo.Name == "LastContact")
						{
							var testPanel = this.GetRowPanel();
							var testButton = new TextOnlyButton()
							{
								ActiveForeColor = Color.FromArgb(0, 0, 64),
								DisabledForeColor = Color.LightGray,
								DrawLines = false,
								ForeColor = Color.Gray,
								HoverForeColor = Color.FromArgb(0, 192, 192),
								SelectedTab = false,
								Size = new System.Drawing.Size(40, 23),
								Text = "PING",
								Dock = DockStyle.Right,
								Font =
									new System.Drawing.Font("Segoe UI", 6.75F, System.Drawing.FontStyle.Bold,
										System.Drawing.GraphicsUnit.Point, ((byte) (0)))
							};
							testButton.Click += async (sender2, args2) =>
							{
								// A null or false ping result shows a failure text. Success shows
								// the local current time in round-trip "o" format rather than a
								// value from the service.
								var pingResult = await ProgressService.ExecuteWithProgress(Presenter.PingConnectorService(ConnectorConfiguration.ConnectorService.Value));
								if (!pingResult.HasValue || pingResult.Value == false)
								{
									labelLastContact.Text = "Failed to communicate with connector service";
								}
								else
								{
									labelLastContact.Text = DateTime.Now.ToString("o");
								}
							};
							// Starts with the service's reported last contact, in the same "o"
							// format the ping uses.
							labelLastContact.Text = serviceDetails.LastContact.ToString("o");
							testPanel.Controls.Add(labelLastContact); 
							testPanel.Controls.Add(testButton);
							args.Control = testPanel;

						}
					};

					// Unregister is appended under the service details as a full-width row that
					// cannot be collapsed.
					TextOnlyButton unregister = new TextOnlyButton() { Text = "Unregister", Height = 23 };
					unregister.Click += async (sender, args) =>
					{
						await UnregisterConnectorService(ConnectorConfiguration.ToShared());
					};

					e.SubAdapter = new ChainedAdapter(serviceAdapter,
						new ContentAdapter(unregister) { CanExpand = false, FullWidth = true, Height = 26, IsExpanded = true });
				}

				
				// Configuration values are rebuilt from the species' configuration keys.
				// Connector-service species key them by key Id, and other species by key name.
				if (e.PropertyInfo.Name == "Configuration")
				{
					if (ConnectorConfiguration.IsConnectorService)
					{
						Dictionary<string, string> dic = e.PropertyInfo.GetValue(e.Owner) as Dictionary<string, string> ?? new Dictionary<string, string>();
						// Rebuilt in key Order, keeping each existing value or else the key's
						// default, or "". For example, keys A (order 2) and B (order 1, default
						// "x") with stored A="1" and a stale Z give B="x", A="1", and Z is
						// dropped. Duplicate key Ids make ToDictionary throw.
						var values = connSpecies.ConfigurationKeys.OrderBy(k => k.Order)
							.ToDictionary(k => k.Id, v => dic.ContainsKey(v.Id.ToString()) ? dic[v.Id.ToString()] : (string.IsNullOrWhiteSpace(v.DefaultValue) ? "" : v.DefaultValue));

						// Refills the same dictionary instance rather than assigning a new one, so
						// the adapter edits the object's own Configuration when it was non-null.
						dic.Clear();
						foreach (var key in values)
						{
							dic.Add(key.Key.ToString(), key.Value);
						}

						var adp = new ConnectorServiceConfigPropertyGridAdapter(connSpecies.ConfigurationKeys, dic);
						adp.IsExpanded = true;
						
						// Forwards nested edits to the outer adapter so changes inside the
						// configuration section reach the outer grid.
						adp.PropertyChanged += (i, o) =>
						{
							e.Adapter.OnPropertyChanged(i as IPropertyGridItem, o);
						};
						// Any value change clears the last connection test result. For keys whose
						// Type contains "Password", a non-empty stored value is replaced by its
						// AES encryption with the shared secret each time it changes.
						adp.ValueChanged += (o, kv) =>
						{
							labelConnectStatus.Text = string.Empty;
							
							if (connSpecies.ConfigurationKeys.Any(k => k.Id == kv.Id && k.Type.Contains("Password")))
							{
								if (!string.IsNullOrEmpty(ConnectorConfiguration.Configuration[kv.Id.ToString()]))
								{
									ConnectorConfiguration.Configuration[kv.Id.ToString()] = Crypto.EncryptStringAES(ConnectorConfiguration.Configuration[kv.Id.ToString()], Crypto.GetSharedSecret());
								}
							}
						};
						
						e.SubAdapter = adp;
					}
					else
					{
						// Same rebuild as above, but keyed by key name, so existing values are
						// matched by Key rather than Id.
						Dictionary<string, string> dic = e.PropertyInfo.GetValue(e.Owner) as Dictionary<string, string> ?? new Dictionary<string, string>();
						var values = connSpecies.ConfigurationKeys.OrderBy(k => k.Order)
							.ToDictionary(k => k.Key, v => dic.ContainsKey(v.Key) ? dic[v.Key] : (string.IsNullOrWhiteSpace(v.DefaultValue) ? "" : v.DefaultValue));

						dic.Clear();
						foreach (var key in values)
						{
							dic.Add(key.Key, key.Value);
						}

                        // The value lookup finds the first species with the current Species,
                        // ignoring ConnectorService. It returns that key's Values list, or null
                        // when the key is unknown.
                        DictionaryPropertyGridAdapter gridAdapter = new DictionaryPropertyGridAdapter(dic,
                                key => species.Find(sp => sp.Species == ConnectorConfiguration.Species).ConfigurationKeys.Find(ck => ck.Key == key)?.Values)
                        {
                            DisplayNames = connSpecies.ConfigurationKeys.ToDictionary(kv => kv.Key, kv => kv.DisplayName)
                        };

                        gridAdapter.IsExpanded = true;
						
						gridAdapter.PropertyChanged += (i, o) =>
						{
							e.Adapter.OnPropertyChanged(i as IPropertyGridItem, o);
						};

                        // Each query event answers for one key by checking its Type. Password,
                        // WebServiceGeneration, WcfClientCredentials, MultiLineText, RestProject
                        // and SubSection need an exact match; Hidden only needs to appear within
                        // the type.
                        gridAdapter.UsePasswordChar += delegate(object i, EventArgsT<string, bool> o)
                        {
                            o.Value2 = connSpecies.ConfigurationKeys.Any(k => k.Key == o.Value && k.Type == "Password");
                        };
                        gridAdapter.IsHidden += delegate(object i, EventArgsT<string, bool> o)
                        {
                            o.Value2 = connSpecies.ConfigurationKeys.Any(k => k.Key == o.Value && k.Type.Contains("Hidden"));
                        };
                        gridAdapter.IsWcfGeneration += delegate(object i, EventArgsT<string, bool> o)
                        {
                            o.Value2 = connSpecies.ConfigurationKeys.Any(k => k.Key == o.Value && k.Type == "WebServiceGeneration");
                        };
                        // Supplies the name currently entered in the Name row.
                        gridAdapter.RequestConnectorName += (i, o) => { o.Value = ConnectorConfiguration.Name; };
                        gridAdapter.IsWcfClientCredentials += delegate(object i, EventArgsT<string, bool> o)
                        {
                            o.Value2 = connSpecies.ConfigurationKeys.Any(k => k.Key == o.Value && k.Type == "WcfClientCredentials");
                        };
                        gridAdapter.IsMultiLineTextBox += delegate(object i, EventArgsT<string, bool> o)
                        {
                            o.Value2 = connSpecies.ConfigurationKeys.Any(k => k.Key == o.Value && k.Type == "MultiLineText");
                        };
                        gridAdapter.IsRestProject += delegate (object i, EventArgsT<string, bool> o)
                        {
                            o.Value2 = connSpecies.ConfigurationKeys.Any(k => k.Key == o.Value && k.Type == "RestProject");
                        };
                        gridAdapter.IsSubSection += delegate (object i, EventArgsT<string, bool> o)
                        {
                            o.Value2 = connSpecies.ConfigurationKeys.Any(k => k.Key == o.Value && k.Type == "SubSection");
                        };
                        
                        // Same encryption rule as for connector-service keys, addressed by key
                        // name; unlike the branch above, it does not clear the status label.
                        gridAdapter.ValueChanged += (o, kv) =>
						{
							if (connSpecies.ConfigurationKeys.Any(k => k.Key == kv.Key && k.Type.Contains("Password")))
							{
								if (!string.IsNullOrEmpty(ConnectorConfiguration.Configuration[kv.Key]))
								{
									ConnectorConfiguration.Configuration[kv.Key] = Crypto.EncryptStringAES(ConnectorConfiguration.Configuration[kv.Key], Crypto.GetSharedSecret());
								}
							}
						};
						e.SubAdapter = gridAdapter;
					}
				}
			};
			
			// Checked after the awaited species fetch, the last point where the view may have been
			// cancelled before the grid is replaced.
			if (_cancellationToken.IsCancellationRequested)
			{
				return;
			}

			amazingPropertyGrid.PropertyGridAdapter = adapter;
			
			// The label column width is looked up and saved on resize under the model type's name,
			// so all connector configuration views share one width.
			amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(DesignerConnectorConfiguration)));
			AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(DesignerConnectorConfiguration), amazingPropertyGrid);
		}

		/// <summary>
		/// Only a Yes answer unregisters. The warning states that every configuration tied to that
		/// service is removed; ClearDetails follows only after the call completes.
		/// </summary>
		private async Task UnregisterConnectorService(SharedConnectorConfiguration connectorConfiguration)
		{
			var result =
				MessageBox.Show(
					"This will remove ALL connector configurations connected to this connector service. Do you want to continue?",
					"Unregister connector service", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

			if (result == DialogResult.Yes)
			{
				await ProgressService.ExecuteWithProgress(Presenter.UnregisterConnectorService(connectorConfiguration));
				ClearDetails?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns false when the save service reports failure. A new configuration is then
		/// reloaded from the saved shared object; its Species is already set, so IsNew becomes
		/// false and Name and Species lock.
		/// </summary>
		protected override async Task<bool> Save()
		{
			var d = new AdminDetailsSaveService(this.ProgressService, this.Presenter);

			var sharedConfiguration = this.ConnectorConfiguration.ToShared();
			if (!await d.SaveConnectorConfiguration(sharedConfiguration, this.IsNew))
			{
				return false;
			}

			if (this.IsNew)
			{
				await Reload(sharedConfiguration);
			}

			return true;
		}

		/// <summary>
		/// Builds the Species row: the display name label and a menu button. Both open the same
		/// modal species picker.
		/// </summary>
		private Panel GetSpeciesPanel(List<SharedConnectorSpecies> species, SharedConnectorSpecies connSpecies)
		{
			var speciesLabel = new Label()
			{
				BackColor = Color.White,
				Dock = DockStyle.Fill,
				Text = connSpecies.DisplayName,
				TextAlign = ContentAlignment.MiddleLeft,
				Padding = new Padding(1, 0, 0, 0)
			};
			EventHandler showSpeciesSelection = (sender, e) =>
			{
				// A borderless popup whose position and width are set below so it opens under the
				// species row.
				var selectSpeciesForm = new Form()
				{
					FormBorderStyle = FormBorderStyle.None,
					Width = speciesLabel.Parent.Width,
					ControlBox = false,
					ShowInTaskbar = false,
					Height = 500,
					StartPosition = FormStartPosition.Manual
				};

				// The local group is titled with the installation name, falling back to the server
				// address when that is null.
				var speciesListView = GetSpeciesListView(this.Presenter.AdminSession.FlowSession.FlowServerContact.InstallationName ?? this.Presenter.AdminSession.FlowSession.FlowServerContact.ServerInfo.ServerAddress);
				// Licensed species come first. Connector services go to group 0, licensed local
				// species to group 1, and all others to group 2, "Not licensed".
				foreach (var connectorSpecies in species.OrderByDescending(sp => sp.IsLicensed))
				{
					var speciesItem = new ListViewItem(connectorSpecies.DisplayName)
					{
						Tag = connectorSpecies,
					};
					
					if (connectorSpecies.IsConnectorService)
					{
						speciesItem.Group = speciesListView.Groups[0];
					}
					else if (connectorSpecies.IsLicensed)
					{
						speciesItem.Group = speciesListView.Groups[1];
					}
					else
					{
						speciesItem.Group = speciesListView.Groups[2];
					}
					
					speciesListView.Items.Add(speciesItem);
				}
				selectSpeciesForm.Controls.Add(speciesListView);

				var panelButtons = new Panel()
				{
					Height = 29,
					Dock = DockStyle.Bottom,
					BackColor = Color.White,
					Padding = new Padding(3)
				};

				var closeFormButton = new Button()
				{
					Text = "OK",
					Enabled = false,
					Dock = DockStyle.Right,
					Width = 75
				};
				var cancelButton = new Button()
				{
					Text = "Cancel",
					Enabled = true,
					Dock = DockStyle.Right,
					Width = 75
				};

				// Reads the first selected item. OK is only enabled for exactly one selection
				// outside the unlicensed group, and the double-click path checks the group too.
				// The chosen species and service are written to the model, then the grid is
				// rebuilt.
				EventHandler closeFormButtonClick = async (o, args) =>
				{
					speciesLabel.Text = speciesListView.SelectedItems[0].Text;
					var sp = speciesListView.SelectedItems[0].Tag as SharedConnectorSpecies;
					this.ConnectorConfiguration.Species = sp.Species;
					this.ConnectorConfiguration.ConnectorService = sp.ConnectorService;
					selectSpeciesForm.Close();

					await Reload();

				};

				speciesListView.MouseDoubleClick += (s3, args3) =>
				{
					if (speciesListView.SelectedItems.Count > 0)
					{
						if (speciesListView.SelectedItems[0].Group != speciesListView.Groups[2])
						{
							closeFormButtonClick(s3, args3);
						}
					}
				};

				closeFormButton.Click += closeFormButtonClick;

				cancelButton.Click += (o, args) => { selectSpeciesForm.Close(); };

				panelButtons.Controls.Add(closeFormButton);
				panelButtons.Controls.Add(cancelButton);
				selectSpeciesForm.Controls.Add(panelButtons);
				speciesListView.SelectedIndexChanged += (o, args) =>
				{
					closeFormButton.Enabled = speciesListView.SelectedIndices.Count == 1 && speciesListView.SelectedItems[0].Group != speciesListView.Groups[2];
				};

				panelButtons.BorderStyle = BorderStyle.FixedSingle;
				// Opened below the species row, 100 pixels to the left and 100 pixels wider than
				// the label.
				Point loc = speciesLabel.PointToScreen(speciesLabel.Location);
				loc.Y = loc.Y + (speciesLabel.Parent.Height - speciesLabel.Parent.Padding.Bottom);
				loc.X = loc.X - 100;
				selectSpeciesForm.Location = loc;
				selectSpeciesForm.Width = speciesLabel.Width + 100;
				// The single column fills the popup apart from a vertical scrollbar and a 10-pixel
				// margin.
				speciesListView.Columns[0].Width = selectSpeciesForm.Width - SystemInformation.VerticalScrollBarWidth - 10;
				selectSpeciesForm.ShowDialog(Form.ActiveForm);
			};
			speciesLabel.Click += showSpeciesSelection;

			var button = new Button()
			{
				Dock = DockStyle.Right,
				BackColor = Color.White,
				FlatStyle = FlatStyle.Flat,
				Image = Resources.open_menu,
				Size = new System.Drawing.Size(23, 23),
				UseVisualStyleBackColor = false
			};
			button.FlatAppearance.BorderColor = Color.White;
			button.FlatAppearance.BorderSize = 0;

			var panel = GetRowPanel();
			panel.Controls.Add(button);
			panel.Controls.Add(speciesLabel);
			button.Click += showSpeciesSelection;
			return panel;
		}
		
		/// <summary>
		/// Creates the single-column, single-select list used by the species picker.
		/// GetSpeciesPanel relies on the group order: index 0 holds remote connectors, 1 the named
		/// server, and 2 the unlicensed species.
		/// </summary>
		internal static ListView GetSpeciesListView(string flowServerName)
		{
			var speciesListView = new ListView();
			var myHeaders = new ColumnHeader() { Text = "Name" };
			speciesListView.Columns.AddRange(new ColumnHeader[]
			{
				myHeaders
			});
			speciesListView.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			speciesListView.FullRowSelect = true;
			speciesListView.Groups.AddRange(new ListViewGroup[]
			{
				new ListViewGroup("Remote connectors", HorizontalAlignment.Left),
				new ListViewGroup(flowServerName, HorizontalAlignment.Left),
				new ListViewGroup("Not licensed", HorizontalAlignment.Left)
			});
			speciesListView.HeaderStyle = ColumnHeaderStyle.None;
			speciesListView.HideSelection = false;
			speciesListView.UseCompatibleStateImageBehavior = false;
			speciesListView.View = System.Windows.Forms.View.Details;
			speciesListView.MultiSelect = false;
			speciesListView.Dock = DockStyle.Fill;

			return speciesListView;
		}
	}
}
