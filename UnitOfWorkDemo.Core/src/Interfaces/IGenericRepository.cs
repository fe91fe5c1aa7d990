using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    /// <summary>
    /// Base repository contract shared by every entity store.
    /// </summary>
    public interface IGenericRepository<T> where T : class
    {
        Task<T> GetById<M>(M id);
        Task<T> GetByName(string name);
        Task<IEnumerable<T>> GetAll();

        IQueryable<T> GetAllWithIQueryable();
       

        /// <summary>
        /// Paged query: startingIndex and numberOfRecords select the window after the condition and
        /// sort are applied.
        /// </summary>
        Task<IEnumerable<T>> GetAll(Expression<Func<T, bool>> condition,int startingIndex, int numberOfRecords, PagingControlProject.SortData sortData);
        Task Add(T entity);
        void Delete(T entity);
        void Update(T entity);
        /// <summary>
        /// This method is for updating independent child entity.
        /// Note - Only one to many child will be updated. 
        /// For many to many with a loockup table, you have to delete the remaining view and again insert into the table.
        /// </summary>
        /// <param name="oldEntity">Takes old entity as parameter</param>
        /// <param name="newEntity">Takes new entity as parameter</param>
        
        void Update(T oldEntity, T newEntity);


       
    }
}
