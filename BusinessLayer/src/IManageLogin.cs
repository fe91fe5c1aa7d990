/*
 * Declares login and account operations: checking for an empty user database, validating user IDs
 * and passwords, adding, listing, modifying and removing users, adding and updating clients,
 * finding a client by mobile, and sending credentials to a mobile number. Login returns a
 * ClientDTO and passes the role back through an out parameter.
 */
using CommonLib;
using UnitOfWorkDemo.Core.Models.Client;
using EntityLayer;
using Newtonsoft.Json.Linq;

namespace BusinessLayer
{
    public interface IManageLogin
    {
        string LoginedUser { get; }
        bool IsEmptyUserDatabase();
        bool IsValidUserID(string userID);
        bool IsValidPassword(string userID, string password);
        /// <summary>
        /// When callers omit them, role defaults to RoleEnum.Admin and guid to a
        /// default-constructed Guid.
        /// </summary>
        bool AddUser(string userID, string password, RoleEnum userRole= RoleEnum.Admin, System.Guid guid = new System.Guid() );
        ClientAddResult AddClient(ClientPost client);
        bool UpdateClient(ClientUpdate client);
        bool RemoveUser(string userID);
        ClientDTO Login(string userID, string password, out RoleEnum userRole);
        System.Collections.Generic.List<UserEntity> ListUsers(bool all);
        System.Collections.Generic.List<UserEntity> ListUsers(string searchText);
        System.Collections.Generic.List<UserEntity> GetUserIdPassword();
        bool ModifyUser(string oldUserID, string oldPassword, string newUserId, string password, string confirm, string role, System.Guid guid = new System.Guid());

        ClientDTO ClientsGetByMobile(string mobile);

        bool GetUsersWithDetail();

        bool IsUserIdAlreadyExistOverAll(string userId);
        bool SendUserIdPassword(string mobileNumber, string message);
    }
}
