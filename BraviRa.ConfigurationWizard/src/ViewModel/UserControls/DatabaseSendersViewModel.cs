/*
 * Lets the user edit the list of database senders taken from the loaded configuration and write it
 * back. The constructor copies the configured senders into an observable collection that the view
 * binds to. The add and remove commands change only that collection and the selection, and they
 * set a modified flag. The save command clears the flag and passes the whole collection, as a
 * list, to the configuration manager. Nothing about adding or removing senders reaches the
 * configuration manager until save runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using BraviRa.ConfigurationWizard.Configuration;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Configurations.Senders;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace BraviRa.ConfigurationWizard.ViewModel.UserControls
{
    public class DatabaseSendersViewModel : ViewModelBase
    {
        private readonly ConfigurationManager _configurationManager;

        private bool _senderCollectionModified;

        private DatabaseSenderModel _selectedSender;

        public DatabaseSendersViewModel(ConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;

            IAppConfiguration appConfiguration = _configurationManager.GetConfiguration();
            // A new collection is built from the configured senders, so adds and removes act on
            // this collection and not on the configured list.
            DatabaseSenders = new ObservableCollection<DatabaseSenderModel>(appConfiguration.Outputs.DatabaseSenders);

            SaveConfigurationCommand = new RelayCommand(Save);

            AddSenderCommand = new RelayCommand(AddSender);

            RemoveSenderCommand = new RelayCommand(RemoveSender);
        }

        public ICommand SaveConfigurationCommand { get; }

        public ICommand AddSenderCommand { get; }

        public ICommand RemoveSenderCommand { get; }

        public ObservableCollection<DatabaseSenderModel> DatabaseSenders { get; set; }

        public DatabaseSenderModel SelectedSender
        {
            get => _selectedSender;
            set
            {
                _selectedSender = value;
                RaisePropertyChanged("SelectedSender");
            }
        }

        /// <summary>
        /// Add and remove set this flag to true and Save sets it to false, so the view can tell
        /// there are unsaved changes.
        /// </summary>
        public bool SenderCollectionModified
        {
            get => _senderCollectionModified;
            set
            {
                _senderCollectionModified = value;
                RaisePropertyChanged("SenderCollectionModified");
            }
        }

        private void Save()
        {
            SenderCollectionModified = false;
            _configurationManager.SaveDatabaseSenders(DatabaseSenders.ToList());
        }

        private void AddSender()
        {
            // Every added sender gets the same placeholder name, so adding twice gives two senders
            // with equal names.
            var sender = new DatabaseSenderModel() { Name = "NewSender" };

            DatabaseSenders.Add(sender);
            SelectedSender = sender;
            SenderCollectionModified = true;
            RaisePropertyChanged("DatabaseSenders");
            RaisePropertyChanged("SelectedSender");
        }

        private void RemoveSender()
        {
            try
            {
                if (SelectedSender == null)
                {
                    return;
                }

                DatabaseSenders.Remove(SelectedSender);
                // After removal the last remaining sender becomes selected, or null when the list
                // is now empty.
                SelectedSender = DatabaseSenders.LastOrDefault();
                SenderCollectionModified = true;
                RaisePropertyChanged("DatabaseSenders");
                RaisePropertyChanged("SelectedSender");
            }
            catch (Exception)
            {
                // Any exception during removal is reported only through this message box.
                MessageBox.Show("Cannot remove sender.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
