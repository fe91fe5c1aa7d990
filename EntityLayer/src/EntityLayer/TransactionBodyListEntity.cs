/*
 * Bundles a transaction line with its product and an optional list of product codes.
 */
using System.Collections.Generic;

namespace EntityLayer
{
    public class TransactionBodyListEntity
    {
        public TransactionBodyListEntity() { }
        /// <summary>
        /// Chains to the parameterless constructor, then sets both parts, and ProductCode stays
        /// null.
        /// </summary>
        public TransactionBodyListEntity(TransactionBodyEntity body,ProductEntity product):this()
        {
            Body = body;
            Product = product;
        }

        public TransactionBodyEntity Body { get; set; }
        public ProductEntity Product { get; set; }
        public List<TableEntity.TransactionProductCodeEntity>? ProductCode { get; set; }
    }
}
