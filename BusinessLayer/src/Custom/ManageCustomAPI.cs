/*
 * Same result as ManageCustom.AddTwoNumber: an int sum widened to decimal, with no API call.
 */
using BusinessLayer.Aldavel;
using EntityLayer.TableEntity;

namespace BusinessLayer.Custom
{
    public class ManageCustomAPI : IManageCustom
    {
        public decimal AddTwoNumber(int a, int b)
        {
            return a + b;
        }
    }
}
