/*
 * Table access for product subcategories, all inherited from TableProvider.
 */
using EntityLayer;

namespace DataLayer
{
    public class ProductSubCategoryProvider : TableProvider<ProductSubCategoryEntity> { }
}
