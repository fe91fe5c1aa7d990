/*
 * Adds the two numbers as an int and then widens the sum to decimal, so an overflow happens before
 * the widening.
 */
using BusinessLayer.Aldavel;
using EntityLayer.TableEntity;

namespace BusinessLayer.Custom
{
    public class ManageCustom : IManageCustom
    {
        public decimal AddTwoNumber(int a, int b)
        {
            return a + b;
        }
    }
}
