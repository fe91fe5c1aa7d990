/*
 * Declares batch-number lookups, either by product id or by batch number then product id, each
 * returning a list.
 */
using EntityLayer.TableEntity;
using System.Collections.Generic;

namespace BusinessLayer.Interface
{
    public interface IManageBatchNumbers
    {
        List<BatchNumberEntity> GetBatchNumberByProductId(string productId);

        List<BatchNumberEntity> GetBatchNumberEntityByBatchNumber(string BatchNumber, string productId);
    }
}
