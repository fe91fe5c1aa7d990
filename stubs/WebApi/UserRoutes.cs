// Stand-in for the web API server's client, user and company routes (ConfigReadClient, ConfigReadCompany, the user
// keys of ConfigReadParty and the User/* literal paths of ManageLoginAPI): clients and their users kept in
// WebApiStore, sign-in answered with the client's companies and its licence state as its dates give it; companies
// through the local ManageCompanyInformation, each kept to its client.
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
        public static void Map(Routes routes)
        {
            routes.Add("/Client/AddClient", r => AddClient(r.J<ClientPost>()));
            routes.Add("/Client/UpdateClient", r => UpdateClient(r.J<ClientUpdate>()));
            routes.Add("/Client/ClientGetByMobile", r => Clients(x => x.MobileNumber == r.Q("mobileNumber")).Select(Dto).ToList());
            routes.Add("/User/AddUser", r => AddUser(r.J<UserPost>()));
            routes.Add("/User/ModifyUser", r => ModifyUser(r.J<UpdateUser>()));
            routes.Add("/User/DeleteUser", r => Change(store => store.Users.RemoveRange(store.Users.Where(x => x.ClientId == Guid.Parse(r.Q("clientId")) && x.UserId == r.Q("userId")))));
            routes.Add("/User/ListUsers/{clientId}", r => Users(Guid.Parse((string)r.Context.Request.RouteValues["clientId"])));
            routes.Add("/User/Users", r => Users(Guid.Parse(r.Q("clientId"))));
            routes.Add("/User/ListUsersWithCompanyDetail/{clientId}", r => Dto(Clients(x => x.Id == Guid.Parse((string)r.Context.Request.RouteValues["clientId"])).Single()));
            routes.Add("/User/IsUserAlreadyExistOverAll", r => Clients(x => true).Any(x => x.UserId == r.Q("userId")) || Store(s => s.Users.Any(x => x.UserId == r.Q("userId"))));
            routes.Add("/User/LoginUser", r => Login(r.J<LoginWOCPost>().UserId, r.J<LoginWOCPost>().Password, null));
            routes.Add("/User/LoginUserWithCompanyDetail", r => Login(r.J<LoginPost>().UserId, r.J<LoginPost>().Password, r.J<LoginPost>().ClientId));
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

        private static T Store<T>(Func<WebApiStore, T> read)
        {
            using var store = new WebApiStore();
            return read(store);
        }

        private static bool Change(Action<WebApiStore> change)
        {
            using var store = new WebApiStore();
            change(store);
            return store.SaveChanges() > 0;
        }

        private static List<Client> Clients(Func<Client, bool> where) => Store(s => s.Clients.AsEnumerable().Where(where).ToList());

        private static object AddClient(ClientPost post)
        {
            if (Clients(x => x.MobileNumber == post.MobileNumber).Any())
                return Results.BadRequest("A client with mobile number " + post.MobileNumber + " exists.");
            var client = new Client
            {
                Id = post.Id ?? Guid.NewGuid(), MobileNumber = post.MobileNumber, Password = post.Password, Name = post.Name, UserId = post.UserId,
                SoftwareType = post.SoftwareType ?? default, KeyForDesktop = post.KeyForDesktop,
                StartDateForDesktopSoft = post.StartDateForDesktopSoft, ExpiryDateForDesktopSoft = post.ExpiryDateForDesktopSoft
            };
            Change(s => s.Clients.Add(client));
            return new ClientAddResult
            {
                ClientId = client.Id, MobileNumber = client.MobileNumber, Password = client.Password, Name = client.Name,
                SoftwareType = client.SoftwareType, SoftwareTypeStr = client.SoftwareType.ToString(), Key = client.KeyForDesktop
            };
        }

        private static bool UpdateClient(ClientUpdate update) => Change(s =>
        {
            var client = s.Clients.Find(update.Id);
            (client.MobileNumber, client.Password, client.Name, client.SoftwareType, client.KeyForDesktop) =
                (update.MobileNumber, update.Password, update.Name, update.SoftwareType, update.KeyForDesktop ?? update.Key);
            (client.StartDateForDesktopSoft, client.ExpiryDateForDesktopSoft) = (update.StartDateForDesktopSoft, update.ExpiryDateForDesktopSoft);
        });

        private static object AddUser(UserPost post)
        {
            if (Store(s => s.Users.Any(x => x.ClientId == post.ClientId && x.UserId == post.UserId)))
                return Results.BadRequest("User " + post.UserId + " exists.");
            Change(s => s.Users.Add(new ClientUser { Id = Guid.NewGuid(), ClientId = post.ClientId, UserId = post.UserId, Password = post.Password, PhoneNumber = post.PhoneNumber, Role = post.Role }));
            return true;
        }

        private static object ModifyUser(UpdateUser update)
        {
            bool changed = Change(s =>
            {
                var user = s.Users.SingleOrDefault(x => x.ClientId == update.ClientId && x.UserId == update.OldUserId && x.Password == update.OldPassword);
                if (user != null)
                    (user.UserId, user.Password, user.Role) = (update.UserId, update.Password, update.Role);
            });
            return changed ? true : Results.BadRequest("Wrong user id or password.");
        }

        private static List<UserList> Users(Guid clientId) => Store(s => s.Users.Where(x => x.ClientId == clientId).AsEnumerable()
            .Select(x => new UserList { UserId = x.UserId, Password = x.Password, PhoneNumber = x.PhoneNumber, Role = x.Role }).ToList());

        /// <summary>
        /// The client with its users and companies; expired unless its licence runs past today.
        /// </summary>
        private static ClientDTO Dto(Client client) => new()
        {
            Id = client.Id, MobileNumber = client.MobileNumber, Password = client.Password, Name = client.Name,
            SoftwareType = client.SoftwareType, SoftwareTypeStr = client.SoftwareType.ToString(), KeyForSoftware = client.KeyForDesktop,
            IsExpired = !(client.ExpiryDateForDesktopSoft > DateTime.Now),
            RemainingDays = Math.Max(0, ((client.ExpiryDateForDesktopSoft ?? DateTime.Today) - DateTime.Today).Days),
            Users = Users(client.Id),
            CompanyDTOs = TableProvider<CompanyInformationEntity>.List(x => x.ClientId == client.Id).Select(x => new CommonFuncDI().Map<CompanyDTO>(x)).ToList()
        };

        /// <summary>
        /// A client signs in with its user id or mobile number, a user with its user id (within the client when
        /// one is named).
        /// </summary>
        private static object Login(string userId, string password, Guid? clientId)
        {
            var client = Clients(x => (clientId == null || x.Id == clientId) && (x.UserId == userId || x.MobileNumber == userId) && x.Password == password).FirstOrDefault();
            var user = client == null ? Store(s => s.Users.FirstOrDefault(x => (clientId == null || x.ClientId == clientId) && x.UserId == userId && x.Password == password)) : null;
            if (user != null)
                client = Clients(x => x.Id == user.ClientId).Single();
            return client == null ? Results.Unauthorized() : Dto(client);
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
