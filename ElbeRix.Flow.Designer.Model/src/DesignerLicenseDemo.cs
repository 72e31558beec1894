/*
 * Wraps one settable SharedLicenseInfo, which is null after construction.
 */
namespace ElbeRix.Flow.Designer.Model
{
  using ElbeRix.Flow.Communication.DC.Environment;

  public class DesignerLicenseDemo
  {
    public SharedLicenseInfo LicenseInfo { get; set; }

    public DesignerLicenseDemo()
    {
    }
  }
}
