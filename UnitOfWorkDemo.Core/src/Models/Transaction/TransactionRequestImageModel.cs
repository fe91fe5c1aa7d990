/*
 * Transaction request that carries its head and body lines together with a list of ImageModel
 * entries.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionRequestImageModel
    {
        public TransactionHeadPost HeadPost { get; set; }
        public List<TransactionBodyListPost> BodyPosts { get; set; }
        public List<ImageModel> Images { get; set; }
    }
}
