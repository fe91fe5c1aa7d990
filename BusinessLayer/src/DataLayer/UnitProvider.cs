/*
 * Gives UnitEntity rows the table operations of TableProvider, adding nothing.
 */
using EntityLayer.TableEntity;

namespace DataLayer
{
    public class UnitProvider : TableProvider<UnitEntity> { }
}
