/*
 * Hosts the administration screen: a left menu, a filling content area and a right details pane
 * separated by splitters, all wired together by event handlers set up in Initialize. Choosing a
 * task in the menu cancels pending detail loads, lets the details pane check for changes, clears
 * it, loads the task into the content area and updates the help keyword. Selecting an item in the
 * content area loads its details, but a request arriving during a load cancels that load and is
 * retried after a 250 ms debounce. Saved details reload the content area, and requests to open a
 * workflow bubble out through OpenWorkflow.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Flow.Designer.Controls;
using ElbeRix.Flow.Designer.Controls.Admin;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Flow.Designer.Presenter.Helpers;

namespace ElbeRix.Flow.Designer.Dockables
{
	internal class AdministratorArea : Panel
	{
		/// <summary>
		/// True while a details load is running; every HandleDetails call shares it, so overlapping
		/// requests are deferred instead of running together.
		/// </summary>
		private bool _loading;
		private readonly FlowHelpProvider _helpProvider = new();
		/// <summary>
		/// Debounce source for retried detail loads; cancelling it drops a pending retry before its
		/// delay ends.
		/// </summary>
		CancellationTokenSource _loadDebounceToken = new CancellationTokenSource();
		public EventHandler<OpenObjectEventArgs> OpenWorkflow;

		public AdministratorArea()
		{
			Initialize();
		}

		public void Initialize()
		{
			var adminContent = new AdminContent { Dock = DockStyle.Fill };
			this.Controls.Add(adminContent);
			adminContent.OpenWorkflow += (sender, e) =>
			{
				OpenWorkflow?.Invoke(sender, e);
			};

			var adminMenu = new AdminMenu { Dock = DockStyle.Left };
			// Docking order matters: controls added later dock outside earlier ones, so each
			// splitter ends up between the content and its side pane.
			this.Controls.Add(new Splitter { Dock = DockStyle.Left, Width = 3, BackColor = Color.FromArgb(204, 206, 219) });
			this.Controls.Add(adminMenu);

			var adminDetails = new AdminDetails { Dock = DockStyle.Right };
			this.Controls.Add(new Splitter { Dock = DockStyle.Right, Width = 3, BackColor = Color.FromArgb(204, 206, 219) });
			this.Controls.Add(adminDetails);

			var detailsTokenSource = new CancellationTokenSource();

			// Switching task first cancels any running or pending details load so that stale
			// details are not shown for the new task.
			adminMenu.NewAdminTask += async (s, e) =>
			{
				try
				{
					adminMenu.loading = true;
					detailsTokenSource?.Cancel();
					_loadDebounceToken?.Cancel();
					await adminDetails.CheckChanges();
					adminDetails.Clear();

					await adminContent.AdminTask(e.Task);
					adminMenu.loading = false;
				}
				finally
				{
					adminMenu.loading = false;
				}

			};

			// A local function, so it can capture detailsTokenSource and reschedule itself with
			// the same data.
			async void HandleDetails(object data)
			{
				// During a load, cancel it and retry after the debounce; calls within 250 ms
				// replace each other, so only the latest data is loaded.
				if (_loading)
				{
					detailsTokenSource?.Cancel();
					// The delay continuation runs on a thread-pool thread, so the retry is posted
					// back to this control's UI thread.
					DebounceTryLoad(() => InvokeAsDelegate(this, () => 
					{
						HandleDetails(data);
					}));
					return;
				}

				detailsTokenSource = new CancellationTokenSource();
				_loading = true;
				try
				{
					await adminDetails.CheckChanges();
					await adminDetails.HandleDetails(data, detailsTokenSource.Token);
				}
				catch (OperationCanceledException)
				{
				}
				finally
				{
					// Cleared even on cancellation so that the deferred retry can proceed.
					_loading = false;
				}
			}

			adminContent.HandleDetails += HandleDetails;

			adminDetails.DetailsUpdated += async (sender, args) =>
			{
				await adminContent.Reload();
			};

			// A second handler on the same event; it only updates the context help key.
			adminMenu.NewAdminTask += (s, e) =>
			{
				_helpProvider.SetHelpKeyword(this, GetHelpKey(e.Task));
			};

			adminDetails.Clear();
			this.ResumeLayout();
		}

		void InvokeAsDelegate(Control control, Action action)
		{
			control.BeginInvoke(action);
		}
		void DebounceTryLoad(Action act)
		{
			_loadDebounceToken?.Cancel();
			_loadDebounceToken = new CancellationTokenSource();
			// The continuation skips act when a newer call cancelled the delay.
			Task.Delay(250, _loadDebounceToken.Token).ContinueWith(task =>
			{
				if (task.IsCompleted && !task.IsCanceled)
				{
					act?.Invoke();
				}
			}, TaskScheduler.Default);
		}

		static string GetHelpKey(AdminMenu.AdminTask task)
		{
			switch (task)
			{
				case AdminMenu.AdminTask.Events: return "flow-studio/environment/system-events";
				case AdminMenu.AdminTask.Languages: return "flow-studio/environment/languages";
				case AdminMenu.AdminTask.Properties: return "flow-studio/environment/properties";
				case AdminMenu.AdminTask.Roles: return "flow-studio/environment/roles";
				case AdminMenu.AdminTask.Systems: return "flow-studio/environment/connectors";
				case AdminMenu.AdminTask.Users: return "flow-studio/environment/users";
				case AdminMenu.AdminTask.AdSync: return "flow-studio/environment/active-directory-sync";
				case AdminMenu.AdminTask.Licenses: return "flow-studio/environment/license";
				case AdminMenu.AdminTask.Branding: return "flow-studio/environment/branding";
				case AdminMenu.AdminTask.Devices: return "flow-studio/environment/devices";
				case AdminMenu.AdminTask.Reports: return "flow-studio/environment/report";
				default:
					break;
			}
			// Tasks without a dedicated page fall back to the general environment help key.
			return "flow-studio/environment";
		}
	}

}
