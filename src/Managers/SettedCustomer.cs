/*
 * Plain pair of an id and a customer id.
 */
namespace Managers
{
    public class SettedCustomer
    {
        public int id;
        public int customerId;
    }
}
