/*
 * An empty class with only a parameterless constructor and no members.
 */
namespace ElbeRix.Flow.Designer.Model
{
  public class DesignerLicenseCustomer
  {
    public DesignerLicenseCustomer()
    {
    }
  }
}
