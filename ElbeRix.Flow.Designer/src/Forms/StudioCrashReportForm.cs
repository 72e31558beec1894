using System;
using System.Windows.Forms;
using ElbeRix.Flow.Communication.DC;
using ElbeRix.Flow.Designer.Presenter;

namespace ElbeRix.Flow.Designer.Forms
{
   /// <summary>
   /// Shown when the studio crashes: the crash report (studio and server version, the exception
   /// chain) that CrashReportPresenter builds, for the user to read or copy.
   /// </summary>
   public partial class StudioCrashReportForm : Form
   {
      private readonly CrashReportPresenter presenter = new CrashReportPresenter();

      public StudioCrashReportForm()
      {
         InitializeComponent();
      }

      public void Bind(SharedServerInfo latestServerInfoOrNull, Exception exception)
      {
         reportBox.Text = presenter.BuildDataReport(GetType(), latestServerInfoOrNull, exception);
      }
   }
}
