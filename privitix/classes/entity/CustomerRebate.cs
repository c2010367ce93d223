/*
 * Pairs a customer group id with its rebate. Both values are set through the constructor and can
 * be changed later through the properties.
 */
namespace privitix.classes.entity
{
    public class CustomerRebate
    {
        private int customerGroupId;

        public decimal Rebate
        {
            get { return rebate; }
            set { rebate = value; }
        }
        private decimal rebate;

        public int CustomerGroupId
        {
            get { return customerGroupId; }
            set { customerGroupId = value; }
        }
        public CustomerRebate(int CustomerGroupId, decimal Rebate)
        {
            customerGroupId = CustomerGroupId;
            rebate = Rebate; 
        }

    }
}
