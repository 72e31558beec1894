/*
 * Declares one method returning the customer's extended licence information;
 * EnvironmentConfigurationSession implements it.
 */
namespace ElbeRix.Flow.Client.Admin
{
    public interface ICustomerExtendedInfoProvider
    {
        CustomerExtendedInfo GetCustomerExtendedInfo();
    }
}
