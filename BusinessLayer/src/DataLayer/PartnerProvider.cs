/*
 * Table access for partners, all inherited from TableProvider.
 */
using EntityLayer;

namespace DataLayer
{
    public class PartnerProvider : TableProvider<PartnerEntity>
    {
    }
}
