using CommonLib;
using DataLayer;
using EntityLayer;
using UnitOfWorkDemo.Core.Models.Client;
using UnitOfWorkDemo.Core.Models.User;

namespace BusinessLayer
{
    /// <summary>
    /// Users and the client they belong to, in the local database. A user ID is unique; passwords
    /// are kept as given, as the forgotten-password screen sends them back to the user.
    /// </summary>
    public class UserLogin : IManageLogin
    {
        private string _loginedUser = "";

        public string LoginedUser => _loginedUser;

        /// <summary>
        /// True while no user other than "admin" exists, as in the web API version.
        /// </summary>
        public bool IsEmptyUserDatabase() => GetUsersWithDetail();

        public bool GetUsersWithDetail() => UserProvider.List(x => x.Username != "admin").Count == 0;

        public bool IsValidUserID(string userID) => UserProvider.List(x => x.Username == userID).Count > 0;

        public bool IsValidPassword(string userID, string password) => UserProvider.List(x => x.Username == userID && x.Password == password).Count > 0;

        public bool IsUserIdAlreadyExistOverAll(string userId) => IsValidUserID(userId);

        /// <summary>
        /// False when the user ID is taken.
        /// </summary>
        public bool AddUser(string userID, string password, RoleEnum userRole = RoleEnum.Admin, Guid guid = new Guid())
        {
            if (IsValidUserID(userID))
                return false;
            return UserProvider.Add(new UserEntity(userID, password)
            {
                Id = Guid.NewGuid(),
                Role = userRole,
                Guid = guid == Guid.Empty ? Guid.NewGuid() : guid,
                ClientId = Common.CommonInfo.ClientId,
                CompanyId = Common.CommonInfo.SelectedCompanyId,
                IsUpdated = true,
                LastUpdatedTime = DateTime.Now,
                LastUpdatedBy = Common.CommonInfo.LoggedInUserId ?? Common.CommonInfo.MachineName,
            });
        }

        /// <summary>
        /// The user with that ID and password gives its role and, as the local client is not
        /// needed here, an empty client; any other pair gives null and the role User.
        /// </summary>
        public ClientDTO Login(string userID, string password, out RoleEnum userRole)
        {
            var user = UserProvider.List(x => x.Username == userID && x.Password == password).FirstOrDefault();
            if (user == null)
            {
                userRole = RoleEnum.User;
                return null;
            }
            userRole = user.Role;
            _loginedUser = userID;
            return new ClientDTO();
        }

        public List<UserEntity> ListUsers(bool all) => UserProvider.List(x => true);

        public List<UserEntity> ListUsers(string searchText)
        {
            string text = (searchText ?? "").ToLower();
            return UserProvider.List(x => x.Username.ToLower().Contains(text));
        }

        public List<UserEntity> GetUserIdPassword() => ListUsers(true);

        /// <summary>
        /// Renames the user found by its old ID and password and gives it the new password and role.
        /// </summary>
        public bool ModifyUser(string oldUserID, string oldPassword, string newUserId, string password, string confirm, string role, Guid guid = new Guid())
        {
            var user = UserProvider.List(x => x.Username == oldUserID && x.Password == oldPassword).FirstOrDefault();
            if (user == null || (newUserId != oldUserID && IsValidUserID(newUserId)))
                return false;
            user.Username = newUserId;
            user.Password = password;
            if (Enum.TryParse(role, out RoleEnum roleEnum))
                user.Role = roleEnum;
            user.IsUpdated = true;
            user.LastUpdatedTime = DateTime.Now;
            return UserProvider.Modify(user);
        }

        public bool RemoveUser(string userID)
        {
            return UserProvider.List(x => x.Username == userID).All(UserProvider.Remove);
        }

        public ClientAddResult AddClient(ClientPost client)
        {
            var entity = new CommonFuncDI().Map<ClientEntity>(client);
            entity.Id = client.Id ?? Guid.NewGuid();
            entity.SoftwareType = client.SoftwareType.GetValueOrDefault();
            entity.Key = client.KeyForDesktop;
            if (!ClientProvider.Add(entity))
                return null;
            return new ClientAddResult { ClientId = entity.Id, MobileNumber = entity.MobileNumber, Password = entity.Password, Name = entity.Name, SoftwareType = entity.SoftwareType, SoftwareTypeStr = entity.SoftwareType.ToString(), Key = entity.Key, ReferralCode = entity.ReferralCode };
        }

        public bool UpdateClient(ClientUpdate client)
        {
            var entity = ClientProvider.List(x => x.Id == client.Id).FirstOrDefault();
            if (entity == null)
                return false;
            entity.MobileNumber = client.MobileNumber;
            entity.Password = client.Password;
            entity.Name = client.Name;
            entity.Key = client.Key;
            entity.KeyForDesktop = client.KeyForDesktop;
            entity.StartDateForDesktopSoft = client.StartDateForDesktopSoft;
            entity.ExpiryDateForDesktopSoft = client.ExpiryDateForDesktopSoft;
            entity.StartDateForMobileApp = client.StartDateForMobileApp;
            entity.ExpiryDateForMobileApp = client.ExpiryDateForMobileApp;
            entity.CoupanCode = client.CoupanCode;
            entity.SoftwareType = client.SoftwareType;
            return ClientProvider.Modify(entity);
        }

        /// <summary>
        /// The client of that mobile number (a leading +91 left out) with its users; expired once
        /// its desktop licence has ended.
        /// </summary>
        public ClientDTO ClientsGetByMobile(string mobile)
        {
            string number = (mobile ?? "").Replace("+91", "").Trim();
            var client = ClientProvider.List(x => x.MobileNumber == number).FirstOrDefault();
            if (client == null)
                return null;
            var dto = new CommonFuncDI().Map<ClientDTO>(client);
            dto.KeyForSoftware = client.KeyForDesktop;
            dto.IsExpired = client.ExpiryDateForDesktopSoft == null || client.ExpiryDateForDesktopSoft < DateTime.Now;
            dto.RemainingDays = client.ExpiryDateForDesktopSoft == null ? 0 : Math.Max(0, (client.ExpiryDateForDesktopSoft.Value.Date - DateTime.Today).Days);
            dto.Users = UserProvider.List(x => x.ClientId == client.Id).Select(x => new UserList { UserId = x.Username, Password = x.Password, Role = x.Role }).ToList();
            return dto;
        }

        /// <summary>
        /// Single-user mode has no message server, so nothing is sent.
        /// </summary>
        public bool SendUserIdPassword(string mobileNumber, string message) => false;
    }
}
