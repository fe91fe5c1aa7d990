/*
 * Summary request bundling a summary head, its wrapped body lines and a list of ImageModel
 * entries.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.Transaction
{
    public class TransactionSummaryRequestImageModel
    {
        public TransactionSummaryHeadPost HeadPost { get; set; }
        public List<TransactionSummaryBodyListPost> BodyPosts { get; set; }
        public List<ImageModel> Images { get; set; }
    }
}
