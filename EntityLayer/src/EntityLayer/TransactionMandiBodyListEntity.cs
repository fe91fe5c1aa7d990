/*
 * Bundles a transaction line with its product and, optionally, the partner involved.
 */
namespace EntityLayer
{
    public class TransactionMandiBodyListEntity
    {
        public TransactionMandiBodyListEntity() { }
        public TransactionMandiBodyListEntity(TransactionBodyEntity body, ProductEntity product, PartnerEntity partner):this()
        {
            Body = body;
            Partner = partner;
            Product = product;
        }
        /// <summary>
        /// The two-argument form leaves Partner null, so readers must allow for a missing partner.
        /// </summary>
        public TransactionMandiBodyListEntity(TransactionBodyEntity body, ProductEntity product):this()
        {
            Body = body;
            Product = product;
        }

        public TransactionBodyEntity Body { get; set; }
        public PartnerEntity Partner { get; set; }
        public ProductEntity Product { get; set; }
    }
}
