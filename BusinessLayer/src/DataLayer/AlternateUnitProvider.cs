/*
 * Table access for alternate units, all inherited from TableProvider.
 */
using EntityLayer.TableEntity;

namespace DataLayer
{
    public class AlternateUnitProvider : TableProvider<AlternateUnitEntity> { }
}
