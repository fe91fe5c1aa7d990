/*
 * Four supply categories, with fixed numeric values from 0 to 3.
 */
namespace GSTRAPI
{
    public enum SupplyType { INTRB2B = 0, INTRB2C = 1, INTRAB2B = 2, INTRAB2C = 3 }
}
