/*
 * Wraps a remote HTTP API for user and client accounts: adding, changing, listing and deleting
 * users, registering and updating clients, finding a client by mobile number, and logging in. Each
 * method joins the configured base URL with a path from ConfigReadParty, ConfigReadClient or a
 * literal, then blocks on the HttpClient task through .Result. The shared IMemoryCache holds
 * ClientDTO objects under client id, mobile number, user id and request URL keys, companies under
 * their ids, and user lists under list URLs. Listing and login methods fill those entries and
 * later calls read them before going to the network. Most calls read the static
 * CommonInfo.ClientId, so a client has to be selected first for them to target it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using BusinessLayer.Services;
using CommonLib;
using DataLayer;
using EntityLayer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using UnitOfWorkDemo.Core.Models.Client;
using UnitOfWorkDemo.Core.Models.Company;
using UnitOfWorkDemo.Core.Models.User;
using Common;
using log4net;

namespace BusinessLayer.API
{
    /// <summary>
    /// Each instance creates its own HttpClient and config readers, but the IMemoryCache is
    /// injected, so cache entries are shared with every other holder of the same cache.
    /// </summary>
    public class ManageLoginAPI : IManageLogin
    {
        private readonly HttpClient _httpClient;
        private readonly ConfigReadParty _config;
        private readonly ConfigReadClient _configClient;
        private readonly ICommonFuncDI _commonFuncDI;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IFileConfig _fileConfig;
        private IMemoryCache _memoryCache;
        public ManageLoginAPI(IServiceProvider serviceProvider
            ,IFileConfig fileConfig
            ,IMemoryCache memoryCache
             )
        {
            _config = new ConfigReadParty();
            _configClient = new ConfigReadClient();
            _httpClient = new HttpClient();
            _commonFuncDI = new CommonFuncDI();
            _fileConfig = fileConfig;
            _memoryCache = memoryCache;
        }
        private string? _loginedUser;
        /// <summary>
        /// Returns an empty string until a login path stores a user id, so callers never receive
        /// null.
        /// </summary>
        public string LoginedUser
        {
            get {
                if (_loginedUser == null)
                {
                    _loginedUser = "";
                }
                return _loginedUser;
            }
        }


        /// <summary>
		/// Add new user.
		/// </summary>
		/// <param name="userID">User Login id.</param>
		/// <param name="password">User Login Password</param>
		/// <param name="userRole">User Role</param>
		/// <param name="guid">Company GUID</param>
		/// <returns></returns>
		public bool AddUser(
            string userID, 
            string password, 
            RoleEnum userRole = RoleEnum.User,
            Guid guid = default(Guid))
        {
            // GetValueOrDefault sends Guid.Empty as ClientId when no client is selected.
            var userModel = new UserPost()
            {
                Password = password,
                UserId = userID,
                Role = userRole,
                ClientId = CommonInfo.ClientId.GetValueOrDefault(),
            };

            // Sample Code Calling API
            string apiPath = _fileConfig.BaseUrlAPI + _config.AddUser;

            // Call the API - Start
            var result = _httpClient.PostAsJsonAsync(apiPath, userModel).Result;
            // A non-success status throws with the response body as its message, so the method
            // either returns true or throws.
            if (!result.IsSuccessStatusCode)
            {
                throw new Exception(result.Content.ReadAsStringAsync().Result);
            }


            // Runs only after the server accepted the user; the key is the same client id string
            // under which ListUsersWithClientDetail and LoginWithCompanyDetail keep the client's
            // ClientDTO.
            CacheStorage.ClearCache(_memoryCache, Common.CommonInfo.ClientId.ToString()!);

            return result.IsSuccessStatusCode;
        }
        /// <summary>
        /// Send UserId And Password to Mobile.
        /// </summary>
        /// <param name="mobileNumber">Mobile Number</param>
        /// <param name="message">Message to be sent to mobile.</param>
        public bool SendUserIdPassword(string mobileNumber, string message)
        {
            var model = new MessageMolde()
            {
                MobileNumber = mobileNumber,
                Message = message
            };

            // Sample Code Calling API
            string apiPath = _fileConfig.BaseUrlAPI + "User/SendUserIdPassword";

            // Call the API - Start
            var result = _httpClient.PostAsJsonAsync(apiPath, model).Result;
            // As in AddUser, failure throws with the server's body text, so false is never
            // returned.
            if (!result.IsSuccessStatusCode)
            {
                throw new Exception(result.Content.ReadAsStringAsync().Result);
            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
		/// At the time of creating new user Id and Password, I have to check whether this User
		/// already exists or not (In Globally GST Bin).
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		public bool IsUserIdAlreadyExistOverAll(string userId)
        {
            // Sample Code Calling API
            string apiPath = _fileConfig.BaseUrlAPI + "User/IsUserAlreadyExistOverAll?userId=" + userId;

            // Call the API - Start
            var apiResult = _httpClient.GetAsync(apiPath).Result;
            // A failed call yields false, the same result as a user id the server reports as free.
            if (!apiResult.IsSuccessStatusCode)
            {
                log.Error("Error after calling ClientsGetByMobile");
                var problemErr = apiResult.Content.ReadAsStringAsync().Result;
                return false;
            }

            log.Info("Call 0");

            // The response body is read as a single JSON boolean.
            bool userIdEntity = apiResult.Content.ReadFromJsonAsync<bool>().Result;

            return userIdEntity;
        }

        // Add a new client
        public ClientAddResult AddClient(ClientPost client)
        {
            // Sample Code Calling API
            string apiPath = _fileConfig.BaseUrlAPI + _configClient.AddClient;

            // Call the API - Start
            var result = _httpClient.PostAsJsonAsync(apiPath, client).Result;
            // Throws with the server's body text; on success the body is deserialized into
            // ClientAddResult.
            if (!result.IsSuccessStatusCode)
            {
                throw new Exception(result.Content.ReadAsStringAsync().Result);
            }

            return result.Content.ReadFromJsonAsync<ClientAddResult>().Result;
        }

        // Update a client
        public bool UpdateClient(ClientUpdate client)
        {
            // Sample Code Calling API
            string apiPath = _fileConfig.BaseUrlAPI + _configClient.UpdateClient;

            // Call the API - Start
            var result = _httpClient.PostAsJsonAsync<ClientUpdate>(apiPath, client).Result;
            if (!result.IsSuccessStatusCode)
            {
                throw new Exception(result.Content.ReadAsStringAsync().Result);
            }

            // The boolean comes from the response body, so a success status can still produce
            // false.
            return result.Content.ReadFromJsonAsync<bool>().Result;
        }

        // Get client by Mobile Number
        public ClientDTO? ClientsGetByMobile(string mobile)
        {
            // Every "+91" in the argument is removed and the rest trimmed, e.g. "+919876543210 "
            // becomes "9876543210" in the query string.
            string apiPath = _fileConfig.BaseUrlAPI
                        + _configClient.ClientGetByMobile 
                        + "?mobileNumber="+mobile.Replace("+91","").Trim();

            ClientDTO clientDTO;
            // The lookup key is the raw mobile argument; ListUsersWithClientDetail stores
            // ClientDTOs under their MobileNumber, so a hit needs the argument to equal that value
            // exactly.
            if (_memoryCache.TryGetValue<ClientDTO>(mobile, out clientDTO))
            {
                return clientDTO;
            }
            log.Info("apiPath "+ apiPath);
            // Call the API - Start
            var result = _httpClient.GetAsync(apiPath).Result;
            // Failure is reported as null rather than an exception, the same result as an empty
            // client list.
            if (!result.IsSuccessStatusCode)
            {
                log.Error("Error after calling ClientsGetByMobile");
                var problemErr = result.Content.ReadAsStringAsync().Result;
                return null;
            }
            
            log.Info("Call 0");

            List<ClientDTO> clientDTOs = result.Content.ReadFromJsonAsync<List<ClientDTO>>().Result;
            log.Info("Call 1");

            // Only the first client in the returned list is used.
            ClientDTO clientDTODetail = clientDTOs?.FirstOrDefault()!;
            if (clientDTODetail == null) return null;
            #region Caching
            // Stored under the full request URL and under the client's Id; the Id entry is what
            // LoginWithCompanyDetail reads when that Id equals CommonInfo.ClientId.
            CacheStorage.AddInCache(_memoryCache, apiPath, clientDTODetail);
            CacheStorage.AddInCache(_memoryCache, clientDTODetail.Id.ToString(), clientDTODetail);
            #endregion
             
            log.Info("Call 2");
            return clientDTODetail!;
        }

        public List<UserEntity> GetUserIdPassword()
        {
            // Sample Code Calling API
            string apiPath = _fileConfig.BaseUrlAPI + "User/Users?clientId="+CommonInfo.ClientId.ToString();

            log.Info("apiPath " + apiPath);
            // Call the API - Start
            var apiResult = _httpClient.GetAsync(apiPath).Result;
            // Failure returns null, not an empty list, so callers must check for null.
            if (!apiResult.IsSuccessStatusCode)
            {
                log.Error("Error after calling ClientsGetByMobile");
                var problemErr = apiResult.Content.ReadAsStringAsync().Result;
                return null;
            }

            log.Info("Call 0");

            List<UserList> result = apiResult.Content.ReadFromJsonAsync<List<UserList>>().Result;

            var userIdEntity = new List<UserEntity>();
            foreach (var userIdpwd in result)
            {
                // Username is set from UserId after mapping, so it holds the login id whatever Map
                // produced for that member.
                UserEntity userEntity = _commonFuncDI.Map<UserEntity>(userIdpwd);
                userEntity.Username = userIdpwd.UserId!;
                userIdEntity.Add(userEntity);
            }

            return userIdEntity;
        }

        public bool IsEmptyUserDatabase()
        {  
            return GetUsersWithDetail();
        }

        /// <summary>
        /// True when the current client has no user besides "admin"; with no client selected the
        /// list is empty, so this also returns true.
        /// </summary>
        public bool GetUsersWithDetail()
        {
            if (ListUsersWithClientDetail(true)
                .Where(x => x.Username != "admin").ToList().Count > 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Any exception from Login, including a failed HTTP call, becomes false.
        /// </summary>
        public bool IsValidPassword(string userID, string password)
        {
            try
            {
                ClientDTO? client = Login(userID, password, out RoleEnum loginedUserRole);
                // An expired client still passes, because LoginWithOutCompanyDetail returns its
                // DTO in that case too, with Admin role.
                return client != null || loginedUserRole == RoleEnum.Admin;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public bool IsValidUserID(string userID)
        {
            // Case-sensitive match against ListUsers, which requests the list from the API on
            // every call; with no client selected it is false.
            return ListUsers(true)
                .Where( x => x!.Username == userID)
                .Any();
        }

        // This method is used when Company Details are not available 
        // in User Login page and Add new user page
        public List<UserEntity> ListUsersWithClientDetail(bool all)
        {
            // Both a null and an empty client id give an empty list without a request.
            if (CommonInfo.ClientId == Guid.Empty || !CommonInfo.ClientId.HasValue)
            {
                return new List<UserEntity>();
            }

            List<UserEntity> userEntity = null!;
            string apiPath = _fileConfig.BaseUrlAPI
                        + _config.ListUsersWithCompanyDetail 
                        + CommonInfo.ClientId.ToString();

            List<UserEntity> cachedList;
            if (_memoryCache.TryGetValue(apiPath, out cachedList!))
            {
                // Only a non-empty cached list is used; an empty one triggers a fresh request.
                if(cachedList != null && cachedList.Count > 0)
                    return cachedList.Where(x => x.Username != "admin").ToList();
            }

            // GetFromJsonAsync throws on a non-success status, so unlike most methods here a
            // failed call surfaces as an exception (wrapped by .Result).
            ClientDTO? result = _httpClient.GetFromJsonAsync<ClientDTO>(apiPath).Result;
            // Caches the client under its id and mobile number and each company under its Id,
            // which lets LoginWithCompanyDetail and ClientsGetByMobile answer later calls from the
            // cache.
            CacheStorage.AddInCache(_memoryCache, Common.CommonInfo.ClientId.ToString(), result);
            CacheStorage.AddInCache(_memoryCache, result.MobileNumber, result);
            foreach (var item in result.CompanyDTOs!)
            {
                CacheStorage.AddInCache(_memoryCache, item.Id, item);
            }

            userEntity = MapUserList(result.Users!.ToList());
             
            // The stored list still includes "admin"; the filter is applied on return both here
            // and on a cache hit.
            _memoryCache.Set(apiPath, userEntity);

            return userEntity!.Where(x => x.Username != "admin").ToList();
        }

        // This method is used when Company Details are not available 
        // in User Login page and Add new user page
        public List<UserEntity> ListUsers(bool all)
        {
            // Both a null and an empty client id give an empty list without a request.
            if (CommonInfo.ClientId == Guid.Empty || !CommonInfo.ClientId.HasValue)
            {
                return new List<UserEntity>();
            }

            List<UserEntity> userEntity = null!;
            string apiPath = _fileConfig.BaseUrlAPI + _config.ListUsers +  CommonInfo.ClientId.ToString();

            // Unlike ListUsersWithClientDetail, the cache is written but never read, and "admin"
            // is not filtered out.
            userEntity = MapUserList(_httpClient.GetFromJsonAsync<List<UserList>>(apiPath).Result);

            _memoryCache.Set(apiPath, userEntity);

            return userEntity!;
        }

        /// <summary>
        /// Copies only UserId and Role; all other UserEntity members keep their defaults.
        /// </summary>
        private static List<UserEntity> MapUserList(List<UserList> cachedList)
        {
            List<UserEntity> userEntity = new();
            cachedList.ForEach(userResult =>
            {
                UserEntity user = new UserEntity()
                {
                    Username = userResult.UserId!,
                    Role = userResult.Role
                };

                userEntity.Add(user);
            });
            return userEntity;
        }

        public List<UserEntity> ListUsers(string searchText)
        {
            return ListUsers(true);
        }

        /// <summary>
        /// User Login
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="userRole"></param>
        /// <returns></returns>
        public ClientDTO? Login(string userId, string password,out RoleEnum userRole)
        {
            // A non-empty client id from a new CommonFuncDI means a client is selected, so
            // company-level login is tried first and client-level login is the fallback.
            if (((ICommonFuncDI)new CommonFuncDI()).GetClientId() != Guid.Empty)
            {
                if (!LoginWithCompanyDetail(userId, password, out userRole))
                {
                    // This method is working when Company 
                    // Detail is not available in the User Login form.
                    return LoginWithOutCompanyDetail(userId, password, out userRole);
                }
                // The returned ClientDTO is an empty instance, so on this path callers can only
                // test it for non-null.
                _loginedUser = userId;
                return new ClientDTO(); // This is companies all related to user so ClientDTO is not required
            }
            else
            {
                // With no client selected, "admin" in any letter case is refused up front with
                // role User and a null result.
                if (userId.ToLower() == "admin")
                {
                    userRole = RoleEnum.User;
                    return null;
                }
                return LoginWithOutCompanyDetail(userId, password, out userRole);
            }
            
        }

        /// <summary>
        /// This method is to login without company details.
        /// To manage all companies, firstly the client needs to be logged in
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="userRole"></param>
        /// <returns></returns>
        private ClientDTO? LoginWithOutCompanyDetail(string userId, string password,out RoleEnum userRole)
        {
            string apiPath = _fileConfig.BaseUrlAPI + "User/LoginUser";

            ClientDTO? clientDTO;
            // A cached ClientDTO under this user id ends the login with Admin role and no request;
            // such entries come from the success path below.
            if (_memoryCache.TryGetValue<ClientDTO>(userId.ToString(), out clientDTO!) && clientDTO != null)
            {
                _loginedUser = userId;
                userRole = RoleEnum.Admin;

                // The client's mobile number is published to CommonInfo for later database access.
                Common.CommonInfo.StoreMobileNumberForDatabase = clientDTO.MobileNumber;

                return clientDTO;
            }
                    var loginPost = new LoginWOCPost()
                    {
                        Password = password,
                        UserId = userId,
                    };

            var result = _httpClient.PostAsJsonAsync(apiPath, loginPost).Result;
            // Requires exactly 200; another 2xx status such as 204 falls through to the failure
            // result.
            if (result.IsSuccessStatusCode && result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                userRole = RoleEnum.Admin;

                ClientDTO? clientDTODetail = result.Content.ReadFromJsonAsync<ClientDTO>().Result;
                // An expired client is returned with Admin role but is not cached, and neither the
                // logged-in user nor the mobile number is recorded.
                if (!clientDTODetail!.IsExpired)
                {
                    _loginedUser = userId;

                    Common.CommonInfo.StoreMobileNumberForDatabase = clientDTODetail.MobileNumber;
                    var storeName = Common.CommonInfo.StoreName;

                    CacheStorage.AddInCache(_memoryCache, userId, clientDTODetail);
                    return clientDTODetail;
                }
                else
                {
                    return clientDTODetail;
                }
            }

            // Every rejected or failed request ends with role User and a null client.
            var err = result.Content.ReadAsStringAsync().Result;
            userRole = RoleEnum.User;
            return null;
        }

        /// <summary>
        /// This method should work when Company Detail is available 
        /// in the User Login form. In such scenario user can directly 
        /// Login to the company window
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="userRole"></param>
        /// <returns></returns>
        private bool LoginWithCompanyDetail(string userId, string password, out RoleEnum userRole)
        {
            // Set first so every false return carries role User.
            userRole = RoleEnum.User; 
            string apiPath = _fileConfig.BaseUrlAPI + _config.LoginUserWithCompanyDetail;

            ClientDTO? clientDTO;
            // A cached client with no Users list returns false without a request, which sends
            // Login to its fallback; a cached list without a match falls through to the API.
            if (_memoryCache.TryGetValue<ClientDTO>(Common.CommonInfo.ClientId.ToString()!, out clientDTO!))
            {
                if(clientDTO.Users == null)
                {
                    return false;
                }

                // The user id and password must both equal a cached user's values for the login to
                // succeed.
                var userFound = clientDTO.Users.Where(x => x.UserId == userId && x.Password == password).FirstOrDefault();
                if(userFound != null)
                {
                    _loginedUser = userId;
                    userRole = userFound.Role;
                    return true;
                }
            }

            // CompanyId comes from the selected company; ClientId is Guid.Empty when none is set.
            var loginPost = new LoginPost()
            {
                Password = password,
                UserId = userId,
                CompanyId = CommonInfo.SelectedCompanyId,
                ClientId = Common.CommonInfo.ClientId.GetValueOrDefault(),
            };

            var result = _httpClient.PostAsJsonAsync(apiPath, loginPost).Result;
            if (result.IsSuccessStatusCode)
            {
                ClientDTO? clientDTO1 = result.Content.ReadFromJsonAsync<ClientDTO>().Result;

                // Role comes from the matching user in the response; with no match or no Users
                // list it is Admin, e.g. a response listing only "clerk" gives "owner" the Admin
                // role.
                userRole = clientDTO1?.Users?.FirstOrDefault(x => x.UserId == userId)?.Role ?? RoleEnum.Admin;
               
                // Caching the response under the client id lets the next login for this client be
                // checked from the cache without a request.
                CacheStorage.AddInCache(_memoryCache, loginPost.ClientId.ToString(), clientDTO1);
                foreach (var item in clientDTO1.CompanyDTOs!)
                {
                    CacheStorage.AddInCache(_memoryCache, item.Id, item);

                }
            }
            else
            {
                return false;
            }

            _loginedUser = userId;
            return true;
        }

 
        /// <summary>
        /// This method is to Modify Userd details
        /// </summary>
        /// <param name="oldUserID"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newUserId"></param>
        /// <param name="password"></param>
        /// <param name="confirm"></param>
        /// <param name="role"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public bool ModifyUser(
            string oldUserID, 
            string oldPassword, 
            string newUserId, 
            string password, 
            string confirm, 
            string role,
            Guid guid = default(Guid))
        {
            // If role does not parse, roleEnum keeps default(RoleEnum), the enum's zero value, and
            // that is what gets sent.
            Enum.TryParse(role, out RoleEnum roleEnum);

            var userModel = new UpdateUser()
            {
                CompanyId = CommonInfo.SelectedCompanyId,
                Password = password,
                UserId = newUserId,
                OldPassword = oldPassword,
                OldUserId = oldUserID,
                Role = roleEnum,
                ClientId = CommonInfo.ClientId.GetValueOrDefault(),
            };

            // Sample Code Calling API
            string apiPath = _fileConfig.BaseUrlAPI + _config.ModifyUser;

            // Call the API - Start
            var result = _httpClient.PostAsJsonAsync(apiPath, userModel).Result;
            // Failures are logged and reported as false, whereas AddUser throws.
            if (!result.IsSuccessStatusCode)
            {
                string message = result.Content.ReadAsStringAsync().Result;
                log.Error(message);
                return false;
            }

            return result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delete User.
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public bool RemoveUser(string userID)
        {
            // A null CommonInfo.ClientId adds an empty clientId value to the query.
            string apiPath = _fileConfig.BaseUrlAPI + "User/DeleteUser?userId="+userID+"&clientId="+CommonInfo.ClientId;
            var result = _httpClient.DeleteAsync(apiPath).Result;
            // As in ModifyUser, the error body is logged and false is returned.
            if (!result.IsSuccessStatusCode)
            {
                string message = result.Content.ReadAsStringAsync().Result;
                log.Error(message);
                return false;
            }

            return result.IsSuccessStatusCode;
        }
    }
}
