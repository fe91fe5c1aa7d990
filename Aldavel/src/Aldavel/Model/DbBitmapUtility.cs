/*
 * Declares an empty class with only a public parameterless constructor.
 */
using System.Data.Common;
using System.Windows.Resources;

namespace Aldavel.Model
{
    public class DbBitmapUtility
    {
        public DbBitmapUtility()
        {
        }
    }
}
