/*
 * Lets the user edit watched directories and choose which outputs are assigned to the selected
 * one. Outputs holds one AssignmentOutput per configured output. An output is marked assigned when
 * the configuration's Assignments entry for the selected directory's name contains that output's
 * name. Changing the selection first hands Outputs and the outgoing directory to the manager to
 * save, then reloads the flags for the new directory. When ConfigurationChangedNotification is
 * called, Outputs is rebuilt. Save stores the current assignments first and the directory list
 * after them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BraviRa.ConfigurationWizard.Configuration;
using BraviRa.ConfigurationWizard.Models;
using BraviRa.ConfigurationWizard.ViewModel.UserControls.Interfaces;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Configurations.Senders;
using GalaSoft.MvvmLight.Ioc;
using System.Windows;

namespace BraviRa.ConfigurationWizard.ViewModel.UserControls
{
    public class DirectoriesViewModel : ViewModelBase, IViewModel
    {
        private readonly IAppConfiguration _appConfiguration;

        private readonly ConfigurationManager _configurationManager;

        private WatcherDirectory _selectedDirectory;

        /// <summary>
        /// WatcherType turns the chosen string into the enum with Enum.Parse, so a string that
        /// matches no member name leads to the error box.
        /// </summary>
        public List<string> AvailableWatchers { get; set; } = new List<string>(){"LOCAL", "PERIODICAL", "BOTH"};

        /// <summary>
        /// Initializes a new instance of the DirectoriesViewModel class.
        /// </summary>
        public DirectoriesViewModel(ConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
            _appConfiguration = _configurationManager.GetConfiguration();
            Directories = new ObservableCollection<WatcherDirectory>(_appConfiguration.Directories);
            _configurationManager.RegisterObserver(this);

            // Builds Outputs with no flags set here; the flags are filled in only once a directory
            // is selected.
            PrepareOutputs();

            SaveConfigurationCommand = new RelayCommand(Save);

            AddWatcherCommand = new RelayCommand(AddWatcher);

            RemoveWatcherCommand = new RelayCommand(RemoveWatcher);
        }

        public ObservableCollection<WatcherDirectory> Directories { get; set; }

        public ICommand SaveConfigurationCommand { get; }

        public ICommand AddWatcherCommand { get; }

        public ICommand RemoveWatcherCommand { get; }

        /// <summary>
        /// Selected Watcher type
        /// </summary>
        public string WatcherType
        {
            // Null when no directory is selected.
            get => SelectedDirectory?.WatcherType.ToString();
            set
            {
                try
                {
                    // Any exception, from an unknown name or from having no selection, shows the
                    // same error box and leaves the type unchanged.
                    SelectedDirectory.WatcherType = (BraviRa.Objects.Enums.WatcherType)Enum.Parse(typeof(BraviRa.Objects.Enums.WatcherType), value);
                    RaisePropertyChanged("WatcherType");
                }
                catch (Exception)
                {
                    MessageBox.Show("Cannot parse watcher type.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        public WatcherDirectory SelectedDirectory
        {
            get => _selectedDirectory;
            set
            {
                // SelectedDirectory still refers to the outgoing directory here, so its flags are
                // saved before UpdateOutputs overwrites them for the new one.
                if (_selectedDirectory != null)
                {
                    _configurationManager.SaveAssignments(Outputs, SelectedDirectory);
                }

                // A null value still saves the current assignments, but it keeps the previous
                // directory selected.
                if (value == null)
                {
                    return;
                }

                _selectedDirectory = value;
                UpdateOutputs();
                RaisePropertyChanged("SelectedDirectory");
                RaisePropertyChanged("WatcherType");
                RaisePropertyChanged("SelectedRemoveOldAtStart");
            }
        }

        /// <summary>
        /// Object to remove old files on app start
        /// </summary>
        public ExpirationFiles SelectedRemoveOldAtStart
        {
            // Creates and stores an empty ExpirationFiles on first read, so the binding always
            // gets an object. Reading requires a selected directory.
            get => SelectedDirectory.RemoveOldAtStart ?? (SelectedDirectory.RemoveOldAtStart = new ExpirationFiles());
            set
            {
                SelectedDirectory.RemoveOldAtStart = value;
                RaisePropertyChanged("SelectedRemoveOldAtStart");
            }
        }

        public ObservableCollection<AssignmentOutput> Outputs { get; set; }

        public void ConfigurationChangedNotification()
        {
            // Outputs is rebuilt as a new collection, so the assignment state must be reapplied
            // for the selected directory, if any, and the whole property re-raised.
            PrepareOutputs();
            if (_selectedDirectory != null)
            {
                UpdateOutputs();
            }
            RaisePropertyChanged("Outputs");
        }

        private void PrepareOutputs()
        {
            try
            {
                // Replaces the collection rather than clearing it, so bindings see the new one
                // only after Outputs is raised again.
                Outputs = new ObservableCollection<AssignmentOutput>();
                // Only each configured output's name is copied; IsAssigned is not set here.
                foreach (var assignmentOutput in _appConfiguration.Outputs.ToList().Select(output =>
                    new AssignmentOutput() { OutputName = output.Name }))
                {
                    Outputs.Add(assignmentOutput);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot prepare defined outputs.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void UpdateOutputs()
        {
            try
            {
                foreach (AssignmentOutput assignmentOutput in Outputs)
                {
                    // Looked up by directory name, with the same result for every output. A
                    // missing entry leaves value null, so every output is unassigned. If the entry
                    // contains "Db1", output Db1 is marked and Db2 is not.
                    _appConfiguration.Assignments.TryGetValue(_selectedDirectory.Name, out var value);

                    if (value != null && value.Contains(assignmentOutput.OutputName))
                    {
                        assignmentOutput.IsAssigned = true;
                    }
                    else
                    {
                        assignmentOutput.IsAssigned = false;
                    }
                }

                RaisePropertyChanged("Outputs");
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot update defined outputs.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void Save()
        {
            // Assignments for the current directory, if one is selected, are saved first, because
            // they are otherwise stored only when the selection changes.
            if (SelectedDirectory != null)
            {
                _configurationManager.SaveAssignments(Outputs, SelectedDirectory);
            }
            // The full current directory list is passed, including added and edited directories.
            _configurationManager.SaveDirectoriesConfiguration(Directories.ToList());
        }

        private void AddWatcher()
        {
            var watcher = new WatcherDirectory() { Name = "New Directory" };

            Directories.Add(watcher);
            // Going through the setter saves the previous directory's assignments. It then loads
            // flags for the placeholder name, which is the same for every new directory.
            SelectedDirectory = watcher;
            RaisePropertyChanged("Directories");
            RaisePropertyChanged("SelectedDirectory");
        }

        private void RemoveWatcher()
        {
            try
            {
                if (SelectedDirectory == null)
                {
                    return;
                }

                Directories.Remove(SelectedDirectory);
                // The removed directory is unselected first, so the setter saves no assignments
                // for it. On an empty list nothing stays selected.
                _selectedDirectory = null;
                SelectedDirectory = Directories.LastOrDefault();
                RaisePropertyChanged("Directories");
                RaisePropertyChanged("SelectedDirectory");
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot remove watcher.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
