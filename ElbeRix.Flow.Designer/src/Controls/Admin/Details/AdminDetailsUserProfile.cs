/*
 * Shows one user's profile in an admin property grid, lets an administrator edit it, and saves it
 * back through the Presenter. Reload loads the profile, languages, groups, role domains, devices,
 * lock-out state, custom properties and connector credentials. It stacks them as sections of one
 * AdapterCollection: reflected profile fields, role tags, property sections, connectors and a
 * read-only device list. Edits write straight into DesignerProfile, the custom property objects
 * and the connector settings held in properties. Save sends those values, plus the roles checked
 * in TreeForm, in one SaveUserProfileAsync call and then reloads from the server. Reload must run
 * before Save, because Save reads state that only Reload fills in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ElbeRix.Flow.Communication;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.ApplicationPackageConfiguration;
using ElbeRix.Flow.Communication.DC.Extensions;
using ElbeRix.Flow.Designer.Controls.Admin.Details;
using ElbeRix.Flow.Designer.Forms;
using ElbeRix.Flow.Designer.Helpers;
using ElbeRix.Flow.Designer.Model;
using ElbeRix.Flow.Designer.Presenter.ApplicationPackage;
using ElbeRix.Flow.Designer.Services;
using ElbeRix.Controls;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.PropertyGrid.Model;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Cryptography;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    /// <summary>
    /// Profile editor built on the shared admin grid view; Save overrides the base save hook and
    /// returns false only when the user aborts.
    /// </summary>
    public class AdminDetailsUserProfile : AdminDetailsGridView
    {
        /// <summary>
        /// Checked once in Reload, after all data is fetched; a cancelled token leaves the grid's
        /// current adapter in place.
        /// </summary>
        private readonly System.Threading.CancellationToken _cancellationToken;
        /// <summary>
        /// Owned by this control: created in the constructor, handed to AdminDetailsHelper, and
        /// disposed when the control is disposed.
        /// </summary>
        private readonly RolesService _userRolesService;

        public AdminDetailsUserProfile(System.Threading.CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
            _userRolesService = new RolesService(ProgressService, new ApplicationPackageConfigurationPresenter());

            AdminDetailsHelper = new AdminDetailsHelper(_userRolesService, this);
            Disposed += AdminDetailsUserProfileDisposed;
        }

        private void AdminDetailsUserProfileDisposed(object sender, EventArgs e)
        {
            _userRolesService.Dispose();
        }

        /// <summary>
        /// Must be assigned before Reload, because CreateAdapterCollection wraps it as the role
        /// tags section.
        /// </summary>
        public TagCloudControl TagCollection { get; set; }
        /// <summary>
        /// Must be assigned before Save; its checked SharedRole nodes decide which roles are sent
        /// to the server.
        /// </summary>
        public TreeSelectorForm TreeForm { get; set; }
        public AdminDetailsHelper AdminDetailsHelper { get; }

        /// <summary>
        /// Editable copy bound to the reflected grid section; SharedProfile holds the form last
        /// loaded or saved, and Save rebuilds it from this copy.
        /// </summary>
        private DesignerUserProfile DesignerProfile { get; set; }
        private SharedUserProfile SharedProfile { get; set; }
        /// <summary>
        /// These four are filled during Reload and passed, with the user's edits, to
        /// SaveUserProfileAsync.
        /// </summary>
        private List<SharedRoleDomain> SharedRoleDomains { get; set; }
        private List<SharedCustomUserProperty> UserProperties { get; set; }
        private List<SharedConnectorUserSettings> ConnectorUserSettings { get; set; }
        private SharedApplicationPackageUserDetails PackageUserDetails { get; set; }

        /// <summary>
        /// Rebuilds the whole view for one profile and can run again after an unlock or a save.
        /// </summary>
        public async System.Threading.Tasks.Task Reload(SharedUserProfile sharedProfile)
        {
            // Set first, because ConfigureConnectors reads SharedProfile.Login and
            // UnlockCurrentUser reloads from it.
            SharedProfile = sharedProfile;
            DesignerProfile = DesignerUserProfile.FromShared(sharedProfile);
            ClearWarningPanel();

            if (DesignerProfile.AdSynced)
            {
                AddWarningControl(new UserAdSyncWarning());
            }

            // The order of these awaits matters: ConfigureUserRoleGroupsDetails fills
            // SharedRoleDomains and PackageUserDetails, which CalculateProperties and Save read.
            // ConfigureConnectors must fill ConnectorUserSettings before CreateAdapterCollection
            // builds the connector section.
            var languages = await ConfigureLanguages();
            var groups = await ConfigureUserRoleGroupsDetails();
            var devices = await ProgressService.ExecuteWithProgress(Presenter.GetDevicesAsync(DesignerProfile.Login));
            var culturesDict = ConfigureCulturesDict();

            if (await ProgressService.ExecuteWithProgress(Presenter.IsLockedOut(DesignerProfile.Login)))
            {
                var usrLockedOutControl = new UserLockedOutMessage();
                // Unlocking calls the server and then runs Reload again with the same
                // SharedProfile, so every section is rebuilt.
                usrLockedOutControl.Unlock += async (s, e) => await UnlockCurrentUser();
                AddWarningControl(usrLockedOutControl);
            }

            await ConfigureConnectors();

            ReflectingPropertyGridAdapter refAdapter = ConfigureRefAdapter(languages, culturesDict, groups);
            IAmazingPropertyGridAdapter gridAdapter = await CreateAdapterCollection(devices, refAdapter);

            // All loading above has already happened; only attaching the new adapter is skipped.
            if (_cancellationToken.IsCancellationRequested)
            {
                return;
            }

            amazingPropertyGrid.BringToFront();
            amazingPropertyGrid.PropertyGridAdapter = gridAdapter;
            // The width lookup and the resize tracking use the same key, so both calls must pass
            // the same string.
            amazingPropertyGrid.SetLabelColumnWidth(
                AmazingGridColumnWidthHelper.GetLabelColumnWidth("SharedUserProfile"));
            AmazingGridColumnWidthHelper.AttachResizeEndedEvents("SharedUserProfile", amazingPropertyGrid);
        }

        /// <summary>
        /// Unlocks by login, then reloads so the lock-out message reflects the server state.
        /// </summary>
        private async System.Threading.Tasks.Task UnlockCurrentUser()
        {
            await ProgressService.ExecuteWithProgress(Presenter.UnlockUser(DesignerProfile.Login));
            await Reload(SharedProfile);
        }

        /// <summary>
        /// Grid sections appear in Add order: reflected profile fields, role tags, custom property
        /// sections, connectors, devices.
        /// </summary>
        private async System.Threading.Tasks.Task<IAmazingPropertyGridAdapter> CreateAdapterCollection(
            List<SharedDeviceSitting> devices, ReflectingPropertyGridAdapter refAdapter)
        {
            var completeAdapter = new AdapterCollection();
            completeAdapter.Add(refAdapter);
            completeAdapter.Add(
                CreatePropertyGridModel(
                    "Role tags",
                    new ContentAdapter(TagCollection) { FullWidth = true, IsExpanded = true, Height = 100 },
                    isExpanded: true));
            // CalculateProperties also refreshes UserProperties from the server, so the list Save
            // sends is the one these controls edit.
            completeAdapter.Add((await CalculateProperties()));
            completeAdapter.Add(
                CreatePropertyGridModel("Connectors", CreatePropertyGridModel(ConnectorUserSettings), isExpanded: true));
            // Each device label is its type, prefixed with a star when the device is active, and
            // its value is name and device id joined by " / ". The setter does nothing and the
            // section is read-only.
            completeAdapter.Add(
                CreatePropertyGridModel(
                    "Devices",
                    new KeyValuePropertyGridAdapter<SharedDeviceSitting>(
                        devices,
                        sds => (sds.IsActive ? "★ " : string.Empty) + sds.Device.Type.ToString(),
                        sds => sds.Device.Name + " / " + sds.Device.DeviceId,
                        (sds, val) => { }), readOnly: true, isExpanded: true));
            return completeAdapter;
        }

        /// <summary>
        /// Builds a user name item and a password item for every connector setting; the controls
        /// write edits directly into the setting objects that Save sends.
        /// </summary>
        private IAmazingPropertyGridAdapter CreatePropertyGridModel(List<SharedConnectorUserSettings> connectorUserSettings)
        {
            var items = new List<PropertyGridModelItem>();
            foreach (var sharedConnectorSetting in connectorUserSettings)
            {
                // No event args are passed, so the container is not attached to a reflected
                // property and is placed by the model item below.
                var userNameBox = CreateTextBoxContainer(null, sharedConnectorSetting.Username);
                userNameBox.TextBox.TextChanged += (a, b) =>
                    {
                        sharedConnectorSetting.Username = userNameBox.TextBox.Text;
                        amazingPropertyGrid.OnPropertyChanged(null);
                    };

                // Both items use the connector instance as category, so each connector gets its
                // own user name and password pair.
                var userNameModelItem = CreatePropertyGridModelItem("User name", sharedConnectorSetting, userNameBox);

                // A stored encrypted password is shown as ten spaces; the stored value is never
                // decrypted into the box.
                var passwordBox = CreateTextBoxContainer(
                    null,
                    string.IsNullOrEmpty(sharedConnectorSetting.PasswordEncrypted) ? string.Empty : new string(' ', 10),
                    useSystemPasswordChar: true);

                passwordBox.TextBox.TextChanged += (a, b) =>
                    {
                        // Empty or whitespace-only text sets the stored password to null; any
                        // other text is encrypted with Crypto.EncryptStringAES and the flow shared
                        // secret on every text change.
                        if (!string.IsNullOrWhiteSpace(passwordBox.TextBox.Text))
                        {
                            sharedConnectorSetting.PasswordEncrypted = Crypto.EncryptStringAES(
                                passwordBox.TextBox.Text,
                                Crypto.GetSharedSecret(Crypto.SharedSecret.FlowSecret));
                        }
                        else
                        {
                            sharedConnectorSetting.PasswordEncrypted = null;
                        }

                        amazingPropertyGrid.OnPropertyChanged(null);
                    };

                // Focusing the box clears the placeholder, and that change runs the handler above
                // with empty text, so PasswordEncrypted becomes null until something is typed.
                passwordBox.TextBox.Enter += (a, b) => { passwordBox.TextBox.Text = ""; };

                var passwordModelItem = CreatePropertyGridModelItem("Password", sharedConnectorSetting, passwordBox);

                items.Add(userNameModelItem);
                items.Add(passwordModelItem);
            }

            return new PropertyGridModel(items) { IsExpanded = true };
        }

        /// <summary>
        /// Groups the item under the connector instance name.
        /// </summary>
        private PropertyGridModelItem CreatePropertyGridModelItem(string name, SharedConnectorUserSettings cus, Control control)
        {
            return new PropertyGridModelItem
                                     {
                                         Name = name,
                                         Category = cus.ConnectorInstance,
                                         Control = control
                                     };
        }

        /// <summary>
        /// Wraps any adapter as the single sub-adapter item of a one-item model in category
        /// "Other", so each section shows as one titled, collapsible entry.
        /// </summary>
        private PropertyGridModel CreatePropertyGridModel(
            string name, IAmazingPropertyGridAdapter contentAdapter,
            bool readOnly = false, bool isExpanded = false)
        {
            return new PropertyGridModel(
                new IPropertyGridItem[]
                    {
                        new PropertyGridModelItem { Name = name, Category = "Other", SubAdapter = contentAdapter }
                    })
                       {
                           IsExpanded = isExpanded
                       };
        }

        /// <summary>
        /// Validates and normalises DesignerProfile, saves profile, roles, properties, connector
        /// settings and package details, then reloads from the server.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> Save()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(DesignerProfile.Login))
                {
                    MessageBox.Show(@"You must provide a User ID!", @"Provide ID", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                // Spaces become underscores, so "new user" is saved as "new_user".
                DesignerProfile.Login = DesignerProfile.Login.Replace(" ", "_");

                // Any access level other than User with a null or empty PasswordHash asks for confirmation.
                // Answering No aborts the save.
                if (DesignerProfile.AccessLevel != SharedAccessLevel.User && string.IsNullOrEmpty(DesignerProfile.PasswordHash))
                {
                    var result = MessageBox.Show(
                        @"You are trying to save a user with administrative rights without setting the password." + Environment.NewLine + @"Are you sure you want to continue?", @"No password provided", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.No)
                    {
                        return false;
                    }
                }

                // A never-saved profile still has DateTime's default value, so it gets the local
                // current time as its creation date.
                if (DesignerProfile.CreationDate == default(DateTime))
                {
                    DesignerProfile.CreationDate = DateTime.Now;
                }

                // Rebuilt after the changes above so the saved profile carries the normalised
                // login and the creation date.
                SharedProfile = DesignerProfile.ToShared();

                // Gives every role tree of every domain the roles checked in TreeForm and collects
                // the explicit roles each tree returns.
                var roles = SharedRoleDomains
                    .SelectMany(x => x.RoleTrees)
                    .SelectMany(
                        t => t.GetExplicitRoles(
                            TreeForm.GetChecked().Where(n => n.Model is SharedRole)
                                    .Select(n => n.Model as SharedRole)));

                await ProgressService.ExecuteWithProgress(Presenter.SaveUserProfileAsync(
                    SharedProfile, roles, UserProperties, ConnectorUserSettings, PackageUserDetails));

                // Finds the saved user again by login, ignoring case; if no profile matches, the
                // view keeps its current state.
                var sharedUserProfile =
                    (await ProgressService.ExecuteWithProgress(Presenter.GetUserProfilesAsync())).FirstOrDefault(
                        x => x.Login.Equals(SharedProfile.Login, StringComparison.InvariantCultureIgnoreCase));

                if (sharedUserProfile != null)
                {
                    DesignerProfile = DesignerUserProfile.FromShared(sharedUserProfile);
                    await Reload(sharedUserProfile);
                }

                // Runs after each save that does not throw, whether or not the reload found the
                // user.
                await LicenseViolationsCheckerService.Instance.CheckLicenseAndShowViolations();
            }
            catch (Exception ex)
            {
                // Any failure above shows its message, and the method then falls through and
                // returns true.
                MessageBox.Show(ex.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return true;
        }

        /// <summary>
        /// Returns one grid model for environment properties and one for each application package
        /// that has user properties.
        /// </summary>
        private async System.Threading.Tasks.Task<PropertyGridModel[]> CalculateProperties()
        {
            var gridModels = new List<PropertyGridModel>();

            // Stored in the property so Save sends the same objects these controls edit.
            UserProperties = await ProgressService.ExecuteWithProgress(Presenter.GetCustomUserPropertiesAsync(DesignerProfile.Login));
            gridModels.Add(CalculatePropertiesGridModel("Environment Properties", UserProperties));

            // Needs PackageUserDetails, set by ConfigureUserRoleGroupsDetails; a null package list
            // yields only the environment section.
            foreach (var applicationPackageLicenses in PackageUserDetails.ApplicationPackagesWithUserProperties ?? new List<SharedApplicationPackageUserProperties>())
            {
                gridModels.Add(
                    CalculatePropertiesGridModel(
                        applicationPackageLicenses.ApplicationPackageName, 
                        applicationPackageLicenses.UserProperties));
            }

            return gridModels.ToArray();
        }

        /// <summary>
        /// Builds one control per property: a column editor for table properties, a text box for
        /// every other type.
        /// </summary>
        private PropertyGridModel CalculatePropertiesGridModel(string title, IEnumerable<SharedCustomUserProperty> customUserProperties)
        {
            // A null list gives an empty section instead of failing.
            customUserProperties = customUserProperties ?? new List<SharedCustomUserProperty>();

            var userPropertiesAdapter = new ControlAdapter<SharedCustomUserProperty>(
                    customUserProperties,
                    customUserProperty =>
                        {
                            if (customUserProperty.Type == SharedCustomPropertyType.Table)
                            {
                                // Shows the property's column names; "No Columns" is the text
                                // passed for when there are none.
                                var cUserProperty = new ColumnCollectionPropertyGridItemControl("No Columns")
                                {
                                    ColumnNames = customUserProperty.CustomProperty.ColumnArray()
                                };

                                // The dialog edits a 2D string copy of the value; only OK writes
                                // it back, but the grid is notified either way.
                                cUserProperty.EditButtonClicked += (a, b) =>
                                {
                                    var form = new CustomPropertyTableForm(customUserProperty.CustomProperty, customUserProperty.ValueAs2DStrings());
                                    if (form.ShowDialog(this) == DialogResult.OK)
                                    {
                                        customUserProperty.SetValueFrom2DStrings(form.GetData());
                                    }

                                    amazingPropertyGrid.OnPropertyChanged(null);
                                };

                                return cUserProperty;
                            }
                            // Every text change writes the text straight into Value.
                            var userPropertiesBox = CreateTextBoxContainer(null, customUserProperty.Value);
                            userPropertiesBox.TextBox.TextChanged += (a, b) =>
                                {
                                    customUserProperty.Value = userPropertiesBox.TextBox.Text;
                                    amazingPropertyGrid.OnPropertyChanged(null);
                                };

                            return userPropertiesBox;
                        },
                    i => new ControlAdapter<SharedCustomUserProperty>.ControlItemProperties { Name = i.Name });

            return CreatePropertyGridModel(title, userPropertiesAdapter, isExpanded: true);
        }

        /// <summary>
        /// Loads groups and the user's roles, picks the role domains, fills package user details
        /// and configures the role tree. Returns the group names for the Group field, never null.
        /// </summary>
        public async System.Threading.Tasks.Task<List<string>> ConfigureUserRoleGroupsDetails()
        {
            var groups = await ProgressService.ExecuteWithProgress(Presenter.GetUserGroupsAsync());
            // A new list, so the roles handed to the service and the tree form are separate from
            // the returned collection.
            var rolesForUser = new List<SharedRole>(await ProgressService.ExecuteWithProgress(Presenter.GetUserRolesAsync(DesignerProfile.Login)));
            
            // We don't want Users with Resource only access to manage roles beyond Resources. No role domain
            // the server sends is marked as a Resource one, so both branches list every domain.
            SharedRoleDomains = DesignerProfile.Type == SharedUserType.Resource ?
                await _userRolesService.GetSharedRoleDomains(includeEnvironmentRoles: true, includePackageRoles: true, includedPackages: null) :
                await _userRolesService.GetSharedRoleDomains(includeEnvironmentRoles: true, includePackageRoles: true, includedPackages: null);
            
            // PackageUserDetails is read from the service on the next line, so this call must
            // finish first.
            await _userRolesService.AppendPackageUserDetails(rolesForUser, groups, DesignerProfile?.Login);
            PackageUserDetails = _userRolesService.PackageUserDetails;
            // Each role tree works out which roles the user inherits from the directly assigned
            // ones.
            var inheritedRolesForUser = SharedRoleDomains.SelectMany(x => x.RoleTrees)?.SelectMany(t => t.GetInheritedRoles(rolesForUser));

            AdminDetailsHelper.ConfigureTreeForm(rolesForUser, inheritedRolesForUser, SharedRoleDomains, amazingPropertyGrid);
            return groups ?? new List<string>();
        }

        /// <summary>
        /// Prepends an entry with empty code at index 0, so a profile whose Language is "" matches
        /// "Not specified" in the grid.
        /// </summary>
        private async System.Threading.Tasks.Task<List<SharedLanguage>> ConfigureLanguages()
        {
            var languages = await ProgressService.ExecuteWithProgress(Presenter.GetLanguagesAsync());
            languages.Insert(0, new SharedLanguage { Code = "", Name = "Not specified" });
            return languages;
        }

        /// <summary>
        /// Makes ConnectorUserSettings hold exactly one entry per connector that requires
        /// authentication. For example, if connectors A and B require it and the server has
        /// settings for A and C, A is kept, C is dropped and an empty B entry is added.
        /// </summary>
        private async System.Threading.Tasks.Task ConfigureConnectors()
        {
            // Connectors are reloaded first so the configuration list read next is current.
            await ProgressService.ExecuteWithProgress(Presenter.ReloadConnectorsAsync());
            var connectorsThatRequiresAuthentication =
                        Presenter
                            .AdminSession
                            .WorkflowAdminSession
                            .ConnectorProvider
                            .Configurations
                            .Where(c => c.RequiresAuthentication).ToList();

            ConnectorUserSettings = 
                await ProgressService.ExecuteWithProgress(
                    Presenter.GetConnectorUserSettingsAsync(SharedProfile.Login));
            
            // Drops settings for connectors that no longer exist or need no authentication.
            ConnectorUserSettings =
                        ConnectorUserSettings.Where(s => connectorsThatRequiresAuthentication
                            .Any(kv => kv.Name == s.ConnectorInstance))
                            .ToList();

            // Adds a blank entry, carrying only instance name and login, for each required
            // connector the user has no setting for.
            foreach (var requiredAuthenticationConnection in connectorsThatRequiresAuthentication
                    .Where(kv => ConnectorUserSettings.All(s => s.ConnectorInstance != kv.Name)))
            {
                ConnectorUserSettings.Add(new SharedConnectorUserSettings
                {
                    ConnectorInstance = requiredAuthenticationConnection.Name,
                    Login = SharedProfile.Login,
                });
            }
        }

        /// <summary>
        /// Maps culture names to "display name plus name" text, sorted by that text, with an
        /// empty-key "Not specified" entry first.
        /// </summary>
        private Dictionary<object, string> ConfigureCulturesDict()
        {
            var cultures = new Dictionary<object, string>();
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                try
                {
                    var name = CultureInfo.CreateSpecificCulture(culture.Name).Name;
                }
                catch (CultureNotFoundException)
                {
                }

                // The invariant culture has an empty name and is skipped, so it cannot collide
                // with the empty "Not specified" key added below.
                if (!string.IsNullOrEmpty(culture.Name))
                {
                    // The value joins the display name and the culture name, e.g. "de-DE" maps to
                    // its display name followed by "de-DE".
                    cultures.Add(culture.Name, string.Format("{0} {1}", culture.DisplayName, culture));
                }
            }

            var completeCulturesDict = new Dictionary<object, string>()
                                                       {
                                                           { string.Empty, "Not specified" }
                                                       };

            // Entries are added after "Not specified" in ascending order of their display text.
            cultures
                .OrderBy(x => x.Value)
                .ToDictionary(x => x.Key, x => x.Value)
                .ToList()
                .ForEach(x => completeCulturesDict.Add(x.Key, x.Value));
            return completeCulturesDict;
        }

        /// <summary>
        /// Builds the reflected section for DesignerProfile and swaps in custom controls for
        /// selected properties by name; other properties keep the adapter's default display.
        /// </summary>
        private ReflectingPropertyGridAdapter ConfigureRefAdapter(List<SharedLanguage> languages, Dictionary<object, string> culturesDict, List<string> groups)
        {
            // These two properties are hidden from the grid.
            var refAdapter = new ReflectingPropertyGridAdapter(DesignerProfile)
            {
                IgnoreProperties =
                    {
                        typeof (DesignerUserProfile).GetProperty("SyncSource"),
                        typeof (DesignerUserProfile).GetProperty("VersionIdentifier"),
                    }
            };
            // Raised once per displayed property; setting e.Control replaces the default editor.
            refAdapter.BeforeDisplayProperty += (s, e) =>
            {
                Dictionary<object, string> dict = null;
                object val = null;
                switch (e.PropertyInfo.Name)
                {
                    case "Login":
                        // The login can be edited only while it is empty, i.e. for a profile that
                        // has none yet; after that the control is disabled.
                        CreateTypeControl(e, null, (newValue, script) =>
                        {
                            DesignerProfile.Login = newValue as string;
                        }, DesignerProfile.Login, typeof(string), string.IsNullOrEmpty(DesignerProfile.Login));
                        break;
                    case "PasswordHash":
                        // An existing hash shows as ten spaces; focusing the box clears it for a
                        // new entry.
                        var textBoxContainer = CreateTextBoxContainer(
                            e,
                            string.IsNullOrEmpty(DesignerProfile.PasswordHash) ? string.Empty : new string(' ', 10),
                            useSystemPasswordChar: true);
                        textBoxContainer.TextBox.Enter += (a, b) => { textBoxContainer.TextBox.Text = ""; };
                        textBoxContainer.TextBox.TextChanged += (a, b) =>
                        {
                            // Empty text gives an empty hash, and any other text gives its
                            // computed hash: "" makes PasswordHash "", "secret" makes it
                            // HashProvider.ComputeHash("secret").
                            DesignerProfile.PasswordHash = string.IsNullOrEmpty(
                                string.IsNullOrEmpty(textBoxContainer.TextBox.Text) ?
                                    string.Empty :
                                    new string(' ', 10)) ?
                                        string.Empty :
                                        HashProvider.ComputeHash(textBoxContainer.TextBox.Text);
                            e.Adapter.OnPropertyChanged(null, textBoxContainer.TextBox.Text);
                        };
                        break;
                    case nameof(DesignerProfile.Language):
                        // The choices are the SharedLanguage objects themselves, labelled by name;
                        // a selection stores only the code.
                        dict = languages.ToDictionary(kv => kv as object, kv => kv.Name);
                        val = languages.FirstOrDefault(l => l.Code.Equals(DesignerProfile.Language, StringComparison.OrdinalIgnoreCase));
                        CreateTypeControl(e, dict, (newValue, script) =>
                        {
                            DesignerProfile.Language = (newValue as SharedLanguage)?.Code;
                            e.Adapter.OnPropertyChanged(null, newValue);
                        }, val, typeof(Enum));
                        break;
                    case nameof(DesignerProfile.Culture):
                        // A culture with no match gives a null key. A culture that matches the
                        // empty "Not specified" key is normalised to null.
                        val = culturesDict.FirstOrDefault(l => l.Key.ToString().Equals(DesignerProfile.Culture, StringComparison.OrdinalIgnoreCase)).Key;
                        if (val != null && string.IsNullOrEmpty(val.ToString()))
                        {
                            DesignerProfile.Culture = null;
                        }
                        CreateTypeControl(e, culturesDict, (newValue, script) =>
                        {
                            DesignerProfile.Culture = newValue.ToString();
                            e.Adapter.OnPropertyChanged(null, newValue);
                        }, val, typeof(Enum));
                        break;
                    case nameof(DesignerProfile.Group):
                        // Without groups the property keeps its default editor; each group name
                        // maps to itself, so a duplicate name would make ToDictionary throw.
                        if (groups != null)
                        {
                            dict = groups.ToDictionary(g => g as object, g => g);
                            CreateTypeControl(e, dict, (newValue, script) =>
                            {
                                DesignerProfile.Group = newValue as string;
                                e.Adapter.OnPropertyChanged(null, newValue);
                            }, DesignerProfile.Group, typeof(string));
                        }
                        break;
                    case nameof(DesignerProfile.CreationDate):
                        // The next three fields are read-only text boxes, and a default date or a
                        // login count of zero shows as empty text.
                        val = DesignerProfile.CreationDate == default(DateTime)
                                  ? string.Empty
                                  : DesignerProfile.CreationDate.ToString(CultureInfo.CurrentCulture);
                        CreateTextBoxContainer(e, val, false);
                        break;
                    case nameof(DesignerProfile.LastLogin):
                        val = DesignerProfile.LastLogin == default(DateTime)
                                  ? string.Empty
                                  : DesignerProfile.LastLogin.ToString(CultureInfo.CurrentCulture);
                        CreateTextBoxContainer(e, val, false);
                        break;
                    case nameof(DesignerProfile.NumberOfLogins):
                        val = DesignerProfile.NumberOfLogins == 0 ? string.Empty : DesignerProfile.NumberOfLogins.ToString();
                        CreateTextBoxContainer(e, val, false);
                        break;
                }
            };
            return refAdapter;
        }

        /// <summary>
        /// Creates a text box container and attaches it to the reflected property when event args
        /// are given. An optional factory receives the initial text and returns the change handler.
        /// </summary>
        private TextBoxContainer CreateTextBoxContainer(
            ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, object value, bool enabled = true,
            Func<string, EventHandler> textChanged = null, bool useSystemPasswordChar = false)
        {
            var container = new TextBoxContainer()
            {
                TextBox =
                            {
                                Enabled = enabled,
                                Text = value?.ToString(),
                                UseSystemPasswordChar = useSystemPasswordChar,
                            }
            };
            if (textChanged != null)
            {
                // The factory sees the text as set at creation, before any user edit.
                container.TextBox.TextChanged += textChanged(container.TextBox.Text);
            }

            // Callers outside the reflected section pass null and place the returned container
            // themselves.
            if (e != null)
            {
                e.Control = container;
            }

            return container;
        }

        /// <summary>
        /// Replaces the property's editor with a TypeControl bound to the given type and choices,
        /// showing value and calling back on change.
        /// </summary>
        private void CreateTypeControl(ReflectingPropertyGridAdapter.BeforeDisplayPropertyEventArgs e, Dictionary<object, string> dict, TypeControlValueChanged typeControlValueChanged, object value, Type type, bool enabled = true)
        {
            var typeControl = new TypeControl();
            typeControl.Bind(type, dict, typeControlValueChanged);
            typeControl.SetValue(value);
            typeControl.Enabled = enabled;
            e.Control = typeControl;
        }

        /// <summary>
        /// Layout settings for the save and revert buttons and the control's scaling, applied
        /// inside one suspended layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.buttonSave.FlatAppearance.BorderSize = 0;
            this.buttonSave.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(190)))), ((int)(((byte)(249)))));
            this.buttonSave.Size = new System.Drawing.Size(75, 14);
            // 
            // buttonRevert
            // 
            this.buttonRevert.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(170)))), ((int)(((byte)(229)))));
            this.buttonRevert.FlatAppearance.BorderSize = 0;
            this.buttonRevert.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(190)))), ((int)(((byte)(249)))));
            this.buttonRevert.Size = new System.Drawing.Size(75, 14);
            // 
            // AdminDetailsUserProfile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "AdminDetailsUserProfile";
            this.ResumeLayout(false);

        }
    }
}
