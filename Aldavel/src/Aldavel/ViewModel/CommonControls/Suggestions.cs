/*
 * Supplies a searchable shop list for a suggestion-style combo box, plus a small sample list of
 * Person entries. SuggestionViewModel copies the given CustomList items at construction but builds
 * Shops lazily. The first FilterCommand run converts the items to an observable collection and
 * caches a full copy. Each run, the first included, opens the drop-down and replaces Shops with
 * the entries whose DisplayName contains SearchText.
 */
using Red_Inventory_Management.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Aldavel.Model;

namespace Aldavel.ViewModel.CommonControls
{
    public class SuggestionModel
    {
        public string Name { get; set; }
    }
    public class Person
    {
        private int _id;
        private string _name;

        public int Id
        {
            get => _id;
            set => _id = value;
        }
        public string Name
        {
            get => _name;
            set => _name = value;
        }
    }

    public class SuggestionViewModel : BindableBase
    {
        List<CustomList> _list;
        ObservableCollection<Person> _persons;
        Person _sperson;
        /// <summary>
        /// Persons and SPerson set plain fields without change notification, so bindings see only
        /// the values present when they first read them.
        /// </summary>
        public ObservableCollection<Person> Persons
        {
            get => _persons;
            set => _persons = value;
        }
        public Person SPerson
        {
            get => _sperson;
            set => _sperson = value;
        }
        public SuggestionViewModel(IEnumerable<CustomList> list)
        {
            // ToList copies the source once; later changes to the passed sequence are not seen.
            _list = list.ToList();
            Persons = new ObservableCollection<Person>
            {
                new Person{ Id = 1,Name = "Alex"},
                new Person{ Id = 2, Name = "Sam"},
                new Person{ Id = 3, Name = "Robin"},
                new Person{ Id = 4,Name = "Jordan"}
            };
        }

        private void Init()
        {
            Shops = CommonLib.CommonFunc.ConvertListToObservableCollection(_list);
            // _fullItemList is built only here, on the first filter. Later filters always search
            // it rather than the previous result.
            _fullItemList = CommonLib.CommonFunc.ConvertObservablecollectionToList(Shops);
        }

        public CustomList _selectedShop;
        public CustomList SelectedShop
        {
            get => _selectedShop;
            set => SetProperty(ref _selectedShop, value);
        }

        private bool _comboOpen;

        public bool ComboOpen
        {
            get => _comboOpen;
            set => SetProperty(ref _comboOpen, value);
        }

        public string _searchText;
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        private List<CustomList> _fullItemList;

        private ObservableCollection<CustomList> _shops;
        public ObservableCollection<CustomList> Shops
        {
            get => _shops;
            set => SetProperty(ref _shops, value);
        }

        private ICommand _filterCommand;
        public ICommand FilterCommand
        {
            get
            {
                if (_filterCommand == null)
                    _filterCommand = new RelayCommand(FilterShops, p => true);
                return _filterCommand;
            }
            set => SetProperty(ref _filterCommand, value);
        }

        protected void FilterShops(object paramter)
        {

            if (Shops == null) 
                Init();
            ComboOpen = true;
            // Case-insensitive substring match via ToLower: DisplayName "Main Store" matches a
            // SearchText of "store". An empty or null search gives an empty list rather than all
            // shops.
            if (!string.IsNullOrEmpty(SearchText))
                Shops = CommonLib.CommonFunc.ConvertListToObservableCollection(_fullItemList.Where(s => s.DisplayName.ToLower().Contains(SearchText.ToLower())));
            else
                Shops = new ObservableCollection<CustomList>();
        }


    }
}
