/*
 * Shows a read-only summary of one event configuration in the admin property grid. Reload looks up
 * the server object and its matching version on background tasks, copies event and version fields
 * into a SharedEventData, and gives it to a reflecting adapter. That adapter's
 * BeforeDisplayProperty handler replaces each listed property with a disabled text box. Start
 * parameters appear instead as an expanded tree of the first parsed schema variable, built
 * recursively by AddSiblings. Label column width is restored and tracked under the
 * SharedEventConfiguration key.
 */
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Communication.DC.WorkflowAdministration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsEventConfiguration : AdminDetailsGridView
    {
        #region Display

        public async Task Reload(SharedEventConfiguration eventRequest)
        {
            // The lookup runs on a thread-pool task so the UI thread stays free while waiting; the
            // result may be null, which decides later which rows are hidden.
            var serverObject = await Task.Run(() =>
                ((CoreOperationBasePresenter)Presenter).AdminSession.WorkflowAdminSession.GetServerObjectFromVersionIdentifier(eventRequest.WorkflowVersionIdentifier, false));

            SharedFlowServerObjectVersion serverObjectVersion = null;
            if (serverObject != null)
            {
                // Picks the version whose identifier equals the event's; FirstOrDefault yields
                // null when none matches, so every later read of serverObjectVersion goes through
                // ?. with a fallback.
                serverObjectVersion = await Task.Run(() => serverObject.Versions
                    .FirstOrDefault(x => x.VersionIdentifier == eventRequest.WorkflowVersionIdentifier));
            }


            // Without a matching version the fallbacks give Version 0, empty Status and Errors, a
            // null Timestamp and Guid.Empty; the CreatedBy metadata lookup runs only when a server
            // object exists.
            var systemEventData = new SharedEventData
            {
                EventName = eventRequest.EventName,
                Timestamp = serverObjectVersion?.CheckInTime,
                Version = serverObjectVersion?.VersionNumber ?? 0,
                CreatedBy = serverObject?.MetaData.ApplicationMetaData["CreatedBy"],
                Login = eventRequest.Login,
                Status = serverObjectVersion?.State.ToString() ?? "",
                WorkflowVersionIdentifier = serverObjectVersion?.VersionIdentifier ?? Guid.Empty,
                Errors = serverObjectVersion?.Errors.ToString() ?? "",
                StartParameters = eventRequest.StartParameters
            };

            var systemEventDataAdapter = new ReflectingPropertyGridAdapter(systemEventData)
            {

            };

            // The version identifier is carried in the data object but never shown, whatever the
            // lookup result.
            systemEventDataAdapter.IgnoreProperties.Add(typeof(SharedEventData).GetProperty("WorkflowVersionIdentifier"));

            // When no server object exists, only EventName, Timestamp and StartParameters remain
            // visible.
            if (serverObject == null)
            {
                // Remove properties from event data if the workflow is NOT from the server
                systemEventDataAdapter.IgnoreProperties.Add(typeof(SharedEventData).GetProperty("Status"));
                systemEventDataAdapter.IgnoreProperties.Add(typeof(SharedEventData).GetProperty("Version"));
                systemEventDataAdapter.IgnoreProperties.Add(typeof(SharedEventData).GetProperty("CreatedBy"));
                systemEventDataAdapter.IgnoreProperties.Add(typeof(SharedEventData).GetProperty("Login"));
                systemEventDataAdapter.IgnoreProperties.Add(typeof(SharedEventData).GetProperty("Errors"));
            }

            // The handler closes over eventRequest and systemEventData; a property name not listed
            // below leaves e.Control as the adapter set it.
            systemEventDataAdapter.BeforeDisplayProperty += (s, e) =>
            {
                switch (e.PropertyInfo.Name)
                {
                    case "EventName":
                        // Underscores become spaces for display, so "Order_Created" shows as
                        // "Order Created".
                        e.Control = new TextBoxContainer
                        {
                            TextBox =
                            {
                                Enabled = false,
                                Text = eventRequest.EventName.Replace("_", " ")
                            }
                        };
                        break;
                    case "Timestamp":
                        // A null Timestamp, meaning no matching version was found, shows the
                        // placeholder text instead of an empty box.
                        e.Control = new TextBoxContainer
                        {
                            TextBox =
                            {
                                Enabled = false,
                                Text = systemEventData.Timestamp != null ? "" + systemEventData.Timestamp : "No workflow selected"
                            }
                        };
                        break;
                    case "Status":
                        e.Control = new TextBoxContainer
                        {
                            TextBox =
                            {
                                Enabled = false,
                                Text = systemEventData.Status
                            }
                        };
                        break;
                    case "CreatedBy":
                        e.Control = new TextBoxContainer
                        {
                            TextBox =
                            {
                                Enabled = false,
                                Text = systemEventData.CreatedBy
                            }
                        };
                        break;
                    // Shows 0 when no matching version was found, because of the fallback above.
                    case "Version":
                        e.Control = new TextBoxContainer
                        {
                            TextBox =
                            {
                                Enabled = false,
                                Text = systemEventData.Version + ""
                            }
                        };
                        break;
                    case "Errors":
                        e.Control = new TextBoxContainer
                        {
                            TextBox =
                            {
                                Enabled = false,
                                Text = systemEventData.Errors
                            }
                        };
                        break;
                    case "Login":
                        e.Control = new TextBoxContainer
                        {
                            TextBox =
                            {
                                Enabled = false,
                                Text = systemEventData.Login
                            }
                        };
                        break;
                    // The nameof comes from SharedEventConfiguration but matches the
                    // StartParameters property of SharedEventData, since both carry that name.
                    case nameof(SharedEventConfiguration.StartParameters):
                        // Null or empty parameters get a disabled text box instead of a tree, and
                        // the tree is never built.
                        if (string.IsNullOrEmpty(eventRequest.StartParameters))
                        {
                            e.Control = new TextBoxContainer
                            {
                                TextBox =
                                {
                                    Enabled = false,
                                    Text = "No start parameters"
                                }
                            };
                            break;
                        }
                        var schemaVariables = new TreeView
                        {
                            BorderStyle = BorderStyle.None
                        };

                        // Only the first variable parsed from the schema is shown; First throws if
                        // parsing yields no variables.
                        var variable = VariableSchema.Parse(systemEventData.StartParameters).First();
                        var node = new TreeNode(variable.Name);

                        // Record and table roots get their members added recursively; a simple
                        // root shows just its name node.
                        if (variable is RecordVariable rv)
                            AddSiblings(node, rv.Members.Values);
                        else if (variable is TableVariable tv)
                            AddSiblings(node, tv.Members.Values);

                        schemaVariables.Nodes.Add(node);
                        schemaVariables.ExpandAll();
                        // Height fits every node because the tree is fully expanded: for example,
                        // 4 nodes at an item height of 16 give 4 × 16 + 25 = 89 pixels.
                        schemaVariables.Height = schemaVariables.GetNodeCount(true) * schemaVariables.ItemHeight + 25; 
                        e.Control = schemaVariables;
                        break;
                }
            };

            amazingPropertyGrid.PropertyGridAdapter = systemEventDataAdapter;

            amazingPropertyGrid.SetLabelColumnWidth(AmazingGridColumnWidthHelper.GetLabelColumnWidth(nameof(SharedEventConfiguration)));

            AmazingGridColumnWidthHelper.AttachResizeEndedEvents(nameof(SharedEventConfiguration), amazingPropertyGrid);
        }

        /// <summary>
        /// Adds one child node per variable under node, recursing into record and table members so
        /// nested schemas become nested branches. A variable of any other type throws
        /// NotImplementedException, which stops the tree build.
        /// </summary>
        private static void AddSiblings(TreeNode node, IEnumerable<WorkflowVariable> variables)
        {
            foreach (var variable in variables)
            {
                var siblingNode = new TreeNode(variable.Name);

                switch (variable)
                {
                    case RecordVariable rv:
                        AddSiblings(siblingNode, rv.Members.Values);
                        break;
                    case TableVariable tv:
                        AddSiblings(siblingNode, tv.Members.Values);
                        break;

                    case SimpleVariable _:
                        // simple variables have no subitems, enough with the name
                        break;

                    default:
                        throw new NotImplementedException("Unrecognized variable type");
                }

                // Each child is attached only after its own subtree is complete.
                node.Nodes.Add(siblingNode);
            }
        }
        #endregion
    }
}
