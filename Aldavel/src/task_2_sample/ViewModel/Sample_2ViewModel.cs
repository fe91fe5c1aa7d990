/*
 * View model that holds an invoice model and a product list; only replacing the whole Products
 * list raises a change notification.
 */
using System.ComponentModel;
using System.Net.NetworkInformation;
using Aldavel.Model.ViewModelBase;

namespace task_2_sample.ViewModel
{
    public class Sample_2ViewModel : INotifyPropertyChanged
    {
        InvoiceModel sample_2Model;
        private List<Product> _Product;


        public InvoiceModel Sample_2Model
        {
            get => sample_2Model;
            // Setting Sample_2Model raises no PropertyChanged, so bindings to it do not refresh.
            set => sample_2Model = value;
        }
        public List<Product> Products
        {
            get { return _Product; }
            set
            {
                _Product = value;
                OnPropertyChanged(nameof(Products));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Sample_2ViewModel()
        {
            // Starts with an empty list, and adding items to it raises no notification.
            Products = new List<Product>();
        }
    }
}
