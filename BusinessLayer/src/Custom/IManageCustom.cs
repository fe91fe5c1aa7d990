/*
 * Declares one operation taking two integers and returning a decimal.
 */
namespace BusinessLayer.Custom
{
    public interface IManageCustom
    {
        decimal AddTwoNumber(int a, int b);
    }
}
