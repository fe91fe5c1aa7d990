/*
 * Lets the user choose a source year and a target year from the database names found in the
 * configured system folder. The import command then carries the source year's database into the
 * target through ImportAction and closes the import window. Both year lists are built from the
 * same name list, so either choice can be any database found.
 */
using CommonLib;
using EntityLayer;
using Red_Inventory_Management.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Aldavel.ViewModel.Lists;
using OldToNewDatabase;
using System.Collections.Generic;
using System.IO;

namespace Aldavel.ViewModel.Login
{
    public partial class ImportViewModel : BindableBase
    {
        #region Private member fields

        private string _searchText = "";
        private readonly ICommonFuncDI _commonFuncDI;
        private readonly IFileConfig _fileConfig;
        private ObservableCollection<string> _oldYears;
        private string _selectedOldYear;
        private ObservableCollection<string> _newYears;
        private string _selectedNewYear;
        private ICommand importCommand;

        public ImportViewModel(ICommonFuncDI commonFuncDI, IFileConfig fileConfig)
        {
            _commonFuncDI = commonFuncDI;
            _fileConfig = fileConfig;
            // The names come from the folder in SystemFilePath, and the same list feeds both
            // collections.
            var dbNames = _commonFuncDI.CollectDbNames(fileConfig.SystemFilePath);

            OldYears = CommonFunc.ConvertListToObservableCollection(dbNames);
            NewYears = CommonFunc.ConvertListToObservableCollection(dbNames);

            CommonFunc.ToFinancialYearShort(DateTime.Now);
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Set by the view so the import can close it. The null-conditional close lets the import
        /// run without a window.
        /// </summary>
        public Window ImportWindow { get; set; }

        public ObservableCollection<string> OldYears
        {
            get { return _oldYears; }
            set
            {
                SetProperty(ref _oldYears, value);
            }
        }

        public string SelectedOldYear
        {
            get { return _selectedOldYear; }
            set
            {
                SetProperty(ref _selectedOldYear, value);
            }
        }

        public ObservableCollection<string> NewYears
        {
            get { return _newYears; }
            set
            {
                SetProperty(ref _newYears, value);
            }
        }

        public string SelectedNewYear
        {
            get { return _selectedNewYear; }
            set
            {
                SetProperty(ref _selectedNewYear, value);
            }
        }

        /// <summary>
        /// Created on first access. The setter raises change notification if the command is
        /// replaced.
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                if (importCommand == null)
                {
                    importCommand = new RelayCommand(DoImport);
                }

                return importCommand;
            }
            set
            {
                SetProperty(ref importCommand, value);
            }
        }

        public ObservableCollection<TransactionHeadListEntity> TransactionHeadListEntities { get; private set; }

        #endregion

        /// <summary>
        /// Carries the old year's database into the new year's one.
        /// </summary>
        private void DoImport(object obj)
        {
            // A selected year X maps to the file DATABASE_PREFIX + X + ".db" inside
            // SystemFilePath. With no selection, the name becomes DATABASE_PREFIX + ".db".
            var oldDatabasePath = Path.Combine(_fileConfig.SystemFilePath, Constant.DATABASE_PREFIX + SelectedOldYear + ".db");
            var newDatabasePath = Path.Combine(_fileConfig.SystemFilePath, Constant.DATABASE_PREFIX + SelectedNewYear + ".db");
            // The last two arguments are passed as new, empty dictionaries.
            new ImportAction().Import(oldDatabasePath, newDatabasePath, new Dictionary<string, decimal>(), new Dictionary<string, decimal>());
            ImportWindow?.Close();
        }

    }
}
