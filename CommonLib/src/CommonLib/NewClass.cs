/*
 * A data holder with a single settable Name string and no behaviour.
 */
namespace CommonLib
{
    public class NewClass
    {
        public string Name { get; set; }
    }
}
