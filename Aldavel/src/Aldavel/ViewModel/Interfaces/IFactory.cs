/*
 * Factory contract that returns the login detail repository and builds an
 * EditCompanyInformationViewModel from an entity, a new-record flag, an item name and an
 * ICommonFuncDI instance.
 */
using EntityLayer;
using GSTRAPI.Models;
using Red_Inventory_Management.ViewModel;
using UnitOfWorkDemo.Infrastructure.Repositories;
using Aldavel.Model.ViewModelBase;
using CommonLib;

namespace Aldavel.ViewModel.Interfaces
{
    public interface IFactory
    {

        ILoginDetailRepository GetLoginDetailRepository();
        EditCompanyInformationViewModel GetEditCompanyInformationObject(CompanyInformationEntity Item, bool isNewRecord, string ItemName, ICommonFuncDI commonFuncDI);
    }
}
