/*
 * A plain data holder with a name, an active flag and an icon string, and no behaviour.
 */
namespace CommonLib
{
    public class Item
    {
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public string icon { get; set; }
    }
}
