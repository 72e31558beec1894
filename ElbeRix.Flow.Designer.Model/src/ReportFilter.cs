/*
 * One report filter: a label, a value in Filter, a ReportFilterEnum type tag and a public WinForms
 * Control field.
 */
using System.Windows.Forms;

namespace ElbeRix.Flow.Designer.Model
{
  using System;

  public class ReportFilter
  {
    public ReportFilterEnum FilterType;
    public Control CurrentControl;

    public ReportFilter(string name, object objectType, ReportFilterEnum filterType)
    {
      this.Name = name;
      this.Filter = objectType;
      this.FilterType = filterType;
      // DefaultType keeps the constructor value even after Filter changes.
      this.DefaultType = objectType;
    }

    public string Name { get; set; }

    public Object Filter { get; set; }

    public Object DefaultType { get; }
  }
}
