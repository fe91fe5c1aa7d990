/*
 * Holds the state of an OTP entry dialog: OkCommand compares the typed Input with OriginalOTP,
 * rewrites Title with a remaining-attempts message on each mismatch, and reports the outcome
 * through CloseAction, with true for a match and false for cancel or too many tries.
 */
using CommonLib;
using EntityLayer;
using log4net;
using Red_Inventory_Management.Model;
using Red_Inventory_Management.Notifications;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Aldavel.Model;

namespace Aldavel.ViewModel.InputDialogue
{
    public class InputDialogViewModel : BindableBase
    {
        private string _input;
        /// <summary>
        /// Counts wrong entries; OkCommand checks it before comparing, so once it reaches 4 the
        /// next press closes with false whatever was typed.
        /// </summary>
        public int counter = 0;
        public event PropertyChangedEventHandler PropertyChanged;

        public string Input
        {
            get { return _input; }
            set
            {
                _input = value;
                // Raises the PropertyChanged event declared in this class; nameof replaces the
                // CallerMemberName default.
                OnPropertyChanged(nameof(Input));
            }
        }

        public string Message { get; set; }
        public string Title { get; set; }
        public string OriginalOTP { get; set; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public Action<bool?> CloseAction { get; set; }
        public InputDialogViewModel(string message, string title = "Input")
        {

            Message = message;
            Title = title;

            OkCommand = new RelayCommand(_ =>
            {

                // Trace: mismatches at counter 0, 1, 2 and 3 show 3, 2, 1 and 0 more attempts and
                // raise it to 4, so the fifth press ends the dialog with false.
                if (counter > 3)
                {
                    CloseAction?.Invoke(false);
                    return;
                }

                if (_input != OriginalOTP)
                {
                    // Title is an auto-property, so its change is raised here, through BindableBase,
                    // for a bound title.
                    Title = "Wrong OTP, Please enter again." + (3 - counter) + " more attempt.";
                    RaisePropertyChanged(nameof(Title));
                    counter = counter + 1;
                    return;
                }


                // The null-conditional call means no exception is thrown when no close handler has
                // been set.
                CloseAction?.Invoke(true);

            });

            CancelCommand = new RelayCommand(_ => CloseAction?.Invoke(false));
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }


}
