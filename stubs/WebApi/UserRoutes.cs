// Stand-in for the web API server's client, user and company routes (ConfigReadClient, ConfigReadCompany, the user
// keys of ConfigReadParty and the User/* literal paths of ManageLoginAPI): clients and users through the local
// UserLogin and the DataLayer's Clients and Users tables, sign-in answered with the client's users, companies and
// licence state as its dates give it (no route gives a client licence dates: only the store does); companies through
// the local ManageCompanyInformation, each kept to its client.
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using DataLayer;
using EntityLayer;
using UnitOfWorkDemo.Core.Models.Client;
using UnitOfWorkDemo.Core.Models.Company;
using UnitOfWorkDemo.Core.Models.User;

namespace WebApi
{
    public static class UserRoutes
    {
        private const string NoLicenceDate = "No caller starts, sets or extends a client's licence date.";

        public static void Map(Routes routes)
        {
            var login = new UserLogin();
            routes.Add("/Client/AddClient", r => AddClient(login, r.J<ClientPost>()));
            routes.Add("/Client/UpdateClient", r => UpdateClient(login, r.J<ClientUpdate>()));
            routes.Add("/Client/ClientGetByMobile", r => ClientProvider.List(x => x.MobileNumber == r.Q("mobileNumber")).Select(x => Dto(login, x)).ToList());
            routes.Add("/User/AddUser", r => AddUser(login, r.J<UserPost>()));
            routes.Add("/User/ModifyUser", r => ModifyUser(login, r.J<UpdateUser>()));
            routes.Add("/User/DeleteUser", r => UserProvider.List(x => x.Username == r.Q("userId") && x.ClientId == Guid.Parse(r.Q("clientId"))).Any() && login.RemoveUser(r.Q("userId")));
            routes.Add("/User/ListUsers/{clientId}", r => Users(Guid.Parse((string)r.Context.Request.RouteValues["clientId"])));
            routes.Add("/User/Users", r => Users(Guid.Parse(r.Q("clientId"))));
            routes.Add("/User/ListUsersWithCompanyDetail/{clientId}", r => Dto(login, ClientProvider.List(x => x.Id == Guid.Parse((string)r.Context.Request.RouteValues["clientId"])).Single()));
            routes.Add("/User/IsUserAlreadyExistOverAll", r => login.IsUserIdAlreadyExistOverAll(r.Q("userId")));
            routes.Add("/User/LoginUser", r => Login(login, r.J<LoginWOCPost>().UserId, r.J<LoginWOCPost>().Password, null));
            routes.Add("/User/LoginUserWithCompanyDetail", r => Login(login, r.J<LoginPost>().UserId, r.J<LoginPost>().Password, r.J<LoginPost>().ClientId));
            routes.Add("/User/SendUserIdPassword", r => SendMessage(r.J<MessageMolde>()));

            IManageCompanyInformation companies = new ManageCompanyInformation(new ManageTransactions(new FileConfig()));
            string Id(Req r) => (string)r.Context.Request.RouteValues["id"];
            routes.Add("/Company/AddCompany", r => AddCompany(companies, r.J<CompanyInformationEntity>(), r.J<CompanyPost>().ClientEntityId));
            routes.Add("/Company/ModifyCompany", r => ModifyCompany(companies, r.J<CompanyInformationEntity>()));
            routes.Add("/Company/RemoveCompany/{id}", r => companies.DeleteCompany(companies.GetCompanyById(Id(r))));
            routes.Add("/Company/CompanyById/{id}", r => new CommonFuncDI().Map<CompanyDTO>(companies.GetCompanyById(Id(r))));
            routes.Add("/Company/CompanyByName/{id}", r => companies.GetCompany(Id(r)));
            routes.Add("/Company/CompanyByMobile/{id}", r => companies.ListCompanies(0, "").Where(x => x.Mobile == Id(r)).ToList());
            routes.Add("/Company/ListCompanies", r => companies.ListCompanies(0, r.Q("searchText")).Where(x => x.ClientId.ToString() == r.Q("clientId")).ToList());
        }

        /// <summary>
        /// The server gives a new company its id and keeps it to the client that adds it.
        /// </summary>
        private static object AddCompany(IManageCompanyInformation companies, CompanyInformationEntity company, Guid? clientId)
        {
            company.ClientId = clientId ?? Guid.Empty;
            if (string.IsNullOrEmpty(company.Id) || company.Id == "0")
                company.Id = Guid.NewGuid().ToString();
            return companies.NewCompany(company) ? true : Results.BadRequest("The company was not saved.");
        }

        private static object ModifyCompany(IManageCompanyInformation companies, CompanyInformationEntity company)
        {
            var saved = companies.GetCompanyById(company.Id);
            if (saved == null)
                return Results.NotFound("No company " + company.Id + ".");
            company.ClientId = saved.ClientId;
            return companies.ModifyCompany(company);
        }

        private static object AddClient(UserLogin login, ClientPost post)
        {
            if (ClientProvider.List(x => x.MobileNumber == post.MobileNumber).Any())
                return Results.BadRequest("A client with mobile number " + post.MobileNumber + " exists.");
            if ((post.StartDateForDesktopSoft ?? post.ExpiryDateForDesktopSoft ?? post.StartDateForMobileApp ?? post.ExpiryDateForMobileApp) != null)
                return Results.BadRequest(NoLicenceDate);
            return login.AddClient(post) ?? (object)Results.BadRequest("The client was not saved.");
        }

        /// <summary>
        /// A caller changes a client's details but never its licence dates: an update naming other dates than the
        /// client has is refused.
        /// </summary>
        private static object UpdateClient(UserLogin login, ClientUpdate update)
        {
            var client = ClientProvider.List(x => x.Id == update.Id).FirstOrDefault();
            if (client != null && (client.StartDateForDesktopSoft, client.ExpiryDateForDesktopSoft, client.StartDateForMobileApp, client.ExpiryDateForMobileApp)
                != (update.StartDateForDesktopSoft, update.ExpiryDateForDesktopSoft, update.StartDateForMobileApp, update.ExpiryDateForMobileApp))
                return Results.BadRequest(NoLicenceDate);
            return login.UpdateClient(update);
        }

        /// <summary>
        /// A user belongs to the client that adds it.
        /// </summary>
        private static object AddUser(UserLogin login, UserPost post)
        {
            Common.CommonInfo.ClientId = post.ClientId;
            return login.AddUser(post.UserId, post.Password, post.Role) ? true : Results.BadRequest("User " + post.UserId + " exists.");
        }

        private static object ModifyUser(UserLogin login, UpdateUser update) =>
            login.ModifyUser(update.OldUserId, update.OldPassword, update.UserId, update.Password, update.PasswordConfirmed, update.Role.ToString())
                ? true : Results.BadRequest("Wrong user id or password.");

        private static List<UserList> Users(Guid clientId) =>
            UserProvider.List(x => x.ClientId == clientId).Select(x => new UserList { UserId = x.Username, Password = x.Password, Role = x.Role }).ToList();

        /// <summary>
        /// The client with its users, its licence state and its companies.
        /// </summary>
        private static ClientDTO Dto(UserLogin login, ClientEntity client)
        {
            var dto = login.ClientsGetByMobile(client.MobileNumber);
            dto.CompanyDTOs = TableProvider<CompanyInformationEntity>.List(x => x.ClientId == client.Id).Select(x => new CommonFuncDI().Map<CompanyDTO>(x)).ToList();
            return dto;
        }

        /// <summary>
        /// A client signs in with its user id or mobile number, a user with its user id (within the client when
        /// one is named).
        /// </summary>
        private static object Login(UserLogin login, string userId, string password, Guid? clientId)
        {
            var client = ClientProvider.List(x => (clientId == null || x.Id == clientId) && (x.UserId == userId || x.MobileNumber == userId) && x.Password == password).FirstOrDefault();
            var user = client == null && login.IsValidPassword(userId, password) ? UserProvider.List(x => x.Username == userId).Single() : null;
            if (user != null && (clientId == null || user.ClientId == clientId))
                client = ClientProvider.List(x => x.Id == user.ClientId).SingleOrDefault();
            return client == null ? Results.Unauthorized() : Dto(login, client);
        }

        /// <summary>
        /// No SMS gateway: each message goes to the outbox file beside the databases.
        /// </summary>
        private static bool SendMessage(MessageMolde message)
        {
            File.AppendAllText(Path.Combine(WebApiStore.Folder, "outbox.txt"), message.MobileNumber + ": " + message.Message + Environment.NewLine);
            return true;
        }
    }
}
