/*
 * Plain container for store settings (type, GST rate, name and contact details), with every value
 * held as a string.
 */
namespace DataLayer
{
    public class SettingEntity
    {
        public SettingEntity() { }
        public string StoreType { get; set; }
        /// <summary>
        /// The GST rate is a string, so callers must parse it before doing arithmetic.
        /// </summary>
        public string GstPercentage { get; set; }
        public string StoreName { get; set; }
        public string StoreEmail { get; set; }
        public string StoreAddress { get; set; }
        public string StoreWebsite { get; set; }
        public string StoreMobileNumber { get; set; }
    }
}
