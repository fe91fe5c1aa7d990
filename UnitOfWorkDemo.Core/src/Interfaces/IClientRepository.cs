/*
 * Declares client lookups by mobile number or by user id, and login by mobile number and password.
 */
using EntityLayer;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnitOfWorkDemo.Core.Interfaces
{
    public interface IClientRepository:IGenericRepository<ClientEntity>
    {
        Task<IEnumerable<ClientEntity>> GetClientByMobile(string mobile);
        Task<IEnumerable<ClientEntity>> GetClientByUserId(string userId);
		
		/// <summary>
		/// Login returns a sequence, not a single client.
		/// </summary>
		Task<IEnumerable<ClientEntity>> Login(string mobileNumber,string password);
        
    }
}
