/*
 * Shows one shared language in a property grid and saves it through the presenter while progress
 * is displayed. Reload must run before Save, because Save sends whatever SharedLanguage then
 * holds. The Code editor is replaced by a language picker that sets Code and Name together.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElbeRix.Controls.Designable;
using ElbeRix.Controls.PropertyGrid;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Flow.Communication.DC.Administration;
using ElbeRix.Flow.Designer.Presenter;
using ElbeRix.Framework;
using ElbeRix.Framework.Json;
using ElbeRix.Framework.Localization;

namespace ElbeRix.Flow.Designer.Controls.Admin.Details
{
    public class AdminDetailsLanguage : AdminDetailsGridView
    {
	    #region Properties
		private SharedLanguage SharedLanguage { get; set; }
        #endregion

        #region Methods
        public void Reload(SharedLanguage sharedLanguage)
        {
            // A null argument becomes a fresh SharedLanguage, so the grid and Save always have an
            // object.
            this.SharedLanguage = sharedLanguage ?? new SharedLanguage();

			var adapter = new ReflectingPropertyGridAdapter(this.SharedLanguage, null);
            // Name is hidden because choosing a language writes it alongside Code.
            adapter.IgnoreProperties.Add(typeof(SharedLanguage).GetProperty("Name"));

            adapter.BeforeDisplayProperty += (s, e) =>
            {
				if (e.PropertyInfo.Name == "Code")
				{
					var tc = new TypeControl();
					tc.Bind(typeof(Enum), Language.AllLanguages.Select(l => (object)l).ToDictionary(l => l, l => ((Language)l).Name), (val, script) =>
					{
						// A null selection clears both Code and Name.
						this.SharedLanguage.Code = (val as Language)?.Code;
						this.SharedLanguage.Name = (val as Language)?.Name;
						e.Adapter.OnPropertyChanged(null, val);
					});

					// Preselects the language whose code matches case-insensitively, or null when
					// none matches.
					tc.SetValue(Language.AllLanguages.FirstOrDefault(l => l.Code.Equals(this.SharedLanguage.Code, StringComparison.OrdinalIgnoreCase)), true);
					e.Control = tc;
				}
			};

			this.amazingPropertyGrid.PropertyGridAdapter = adapter;
			this.amazingPropertyGrid.SetLabelColumnWidth(
				AmazingGridColumnWidthHelper.GetLabelColumnWidth("SharedLanguage"));

			// Uses the same key as the width lookup above.
			AmazingGridColumnWidthHelper.AttachResizeEndedEvents("SharedLanguage", this.amazingPropertyGrid);
		}
		#endregion

		#region Internals
		protected override async Task<Boolean> Save()
        {
	        await this.ProgressService.ExecuteWithProgress(this.Presenter.SaveLanguageAsync(this.SharedLanguage));

			// Returns true once the awaited save finishes; an exception from it propagates
			// instead.
			return true;
        }
        #endregion
    }
}
