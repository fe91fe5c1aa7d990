/*
 * Lists a product's sold or unsold ProductCodeEntity rows; each call takes a filter expression
 * plus the product id.
 */
using EntityLayer.TableEntity;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface IProductCodeRepository : IGenericRepository<ProductCodeEntity>
    {
        Task<List<ProductCodeEntity>> GetUnSoldProductCode(Expression<Func<ProductCodeEntity, bool>> condition, string productId);
        Task<List<ProductCodeEntity>> GetSoldProductCode(Expression<Func<ProductCodeEntity, bool>> condition, string productId);
    }
}
