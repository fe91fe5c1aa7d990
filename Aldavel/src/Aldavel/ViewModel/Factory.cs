/*
 * Builds view models and repositories that need a mix of injected and newly made services. The
 * company-information service comes from the service provider once, in the constructor. Every
 * other collaborator is created anew on each call and passed into the constructor of the object
 * being built.
 */
using BusinessLayer.Interface;
using GSTRAPI;
using GSTRAPI.Interface;
using Microsoft.Extensions.DependencyInjection;
using Red_Inventory_Management.ViewModel;
using System;
using UnitOfWorkDemo.Infrastructure.Repositories;
using Aldavel.ViewModel.Interfaces;

namespace Aldavel.ViewModel
{
    public class Factory : IFactory
    {
        private IServiceProvider _serviceProvider;
        private IManageCompanyInformation _manageCompanyInformation;

        /// <summary>
        /// GetRequiredService throws if IManageCompanyInformation is not registered, so the factory
        /// cannot be built without it. The resolved instance is then shared by every view model
        /// this factory makes.
        /// </summary>
        public Factory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _manageCompanyInformation = _serviceProvider.GetRequiredService<IManageCompanyInformation>();
        }
        /// <summary>
        /// Each call makes a fresh login repository and authentication API object, built on new
        /// file-config objects. Only the company-information service is shared between calls.
        /// </summary>
        public EditCompanyInformationViewModel GetEditCompanyInformationObject(EntityLayer.CompanyInformationEntity Item, bool isNewRecord, string ItemName, CommonLib.ICommonFuncDI commonFuncDI)
        {
            ILoginDetailRepository loginDetailRepository = GetLoginDetailRepository();
            IFileConfigGst fileConfigGst = new FileConfigGst();
            CommonLib.IFileConfig fileConfig = new CommonLib.FileConfig();
            IAuthenticationAPIMaster authenticationAPIMaster = new AuthenticationAPIMaster(fileConfigGst, fileConfig);
            return new EditCompanyInformationViewModel(Item, isNewRecord, ItemName, commonFuncDI, loginDetailRepository, authenticationAPIMaster, _manageCompanyInformation);
        }
        /// <summary>
        /// Returns a new LoginDetailRepository on each call, each with its own GoogleSheetsHelper.
        /// </summary>
        public ILoginDetailRepository GetLoginDetailRepository()
        {
            var googleSheetHelper = new GoogleSheetsHelper();
            return new LoginDetailRepository(googleSheetHelper);
        }
    }
}
