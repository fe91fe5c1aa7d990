/*
 * Declares an empty class with no members besides a parameterless constructor.
 */
using Aldavel.Model.ViewModelBase;

namespace Aldavel.Model
{
    public class ProductsubcategoryList
    {


        public ProductsubcategoryList()
        {
        }
       
    }
}
