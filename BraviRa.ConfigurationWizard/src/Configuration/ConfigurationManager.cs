/*
 * Finds the relay configuration file, loads it once into a single in-memory configuration, and
 * lets the wizard's view models edit it one section at a time. Each list save runs the matching
 * ConfigurationValidator check, replaces one section, prunes assignments that point at directories
 * or outputs that are gone, writes the whole configuration to ConfigLocation, then calls every
 * registered observer. SaveAssignments only edits memory, so its changes reach disk with the next
 * other save. Each method catches its own failures and reports them in a message box instead of
 * throwing to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using BraviRa.ConfigurationWizard.Models;
using BraviRa.ConfigurationWizard.ViewModel.UserControls.Interfaces;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Configurations.Senders;

namespace BraviRa.ConfigurationWizard.Configuration
{
    public class ConfigurationManager
    {
        /// <summary>
        /// The one configuration object that every method reads and changes. GetConfiguration hands
        /// out this same reference, so callers also see unsaved assignment edits. It stays null if
        /// loading in the constructor fails.
        /// </summary>
        private readonly IAppConfiguration _configuration;
        private readonly ConfigurationValidator _configurationValidator;

        /// <summary>
        /// View models are called in the order they registered, after each save that writes the
        /// file. Nothing stops the same instance from being registered twice, and it is then
        /// notified twice.
        /// </summary>
        private readonly List<IViewModel> _observers;
        /// <summary>
        /// FindConfiguration sets this before the load, and every save writes to it.
        /// </summary>
        public string ConfigLocation { get; private set; }

        /// <summary>
        /// FindConfiguration must run before AppConfiguration.Load because it sets ConfigLocation.
        /// Any exception in these steps is shown as an error and then swallowed, so the object is
        /// still created, with only the fields assigned before the throw.
        /// </summary>
        public ConfigurationManager()
        {
            try
            {
                _configurationValidator = new ConfigurationValidator();
                _observers = new List<IViewModel>();
                FindConfiguration();
                _configuration = AppConfiguration.Load(ConfigLocation);
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot load configuration. \nPlease make sure that file exists.", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void RegisterObserver(IViewModel instance)
        {
            _observers.Add(instance);
        }

        /// <summary>
        /// Returns the shared instance, or null if loading failed.
        /// </summary>
        public IAppConfiguration GetConfiguration()
        {
            return _configuration;
        }

        /// <summary>
        /// When validation fails the method returns quietly, because the validator has already
        /// shown its own message. Pruning runs before the save, so the written file never keeps
        /// assignments for a directory name that was removed.
        /// </summary>
        public void SaveDirectoriesConfiguration(List<WatcherDirectory> directories)
        {
            try
            {
                if (!_configurationValidator.ValidateDirectories(directories))
                {
                    return;
                }

                _configuration.Directories = directories;
                RemoveNotExistingAssignments(_configuration);
                AppConfiguration.Save(_configuration, ConfigLocation);

                NotifyConfigurationChanged();

                MessageBox.Show(@"Configuration saved successfully", @"Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                MessageBox.Show(@"Error while saving directories.", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Collects the OutputName of each output flagged IsAssigned and stores that list under the
        /// directory's name, replacing any earlier list. For example, outputs A (assigned) and B
        /// (not assigned) store [A]. An empty selection stores an empty list instead of removing
        /// the key. This method neither writes the file nor notifies observers.
        /// </summary>
        public void SaveAssignments(IEnumerable<AssignmentOutput> outputs, WatcherDirectory selectedDirectory)
        {
            try
            {
                // ToList fixes the selection now, so later changes to the outputs' IsAssigned
                // flags do not change the stored list.
                var selectedOutputs = outputs.Where(o => o.IsAssigned).Select(assignment => assignment.OutputName).ToList();

                if (_configuration.Assignments.ContainsKey(selectedDirectory.Name))
                {
                    _configuration.Assignments[selectedDirectory.Name] = selectedOutputs;
                }
                else
                {
                    _configuration.Assignments.Add(selectedDirectory.Name, selectedOutputs);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(@"Error while saving assignments.", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void SaveDatabaseSenders(List<DatabaseSenderModel> databaseSenders)
        {
            try
            {
                if (!_configurationValidator.ValidateDatabaseSenders(databaseSenders))
                {
                    return;
                }

                _configuration.Outputs.DatabaseSenders = databaseSenders;
                RemoveNotExistingAssignments(_configuration);
                AppConfiguration.Save(_configuration, ConfigLocation);

                NotifyConfigurationChanged();

                MessageBox.Show(@"Configuration saved successfully", @"Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot save configuration. \nPlease make sure that file exists.", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void SaveRemoteSenders(List<RemoteSenderModel> remoteSenders)
        {
            try
            {
                // This check is static on ConfigurationValidator, so it is called through the type
                // and not through the _configurationValidator field.
                if (!ConfigurationValidator.ValidateRemoteSenders(remoteSenders))
                {
                    return;
                }

                _configuration.Outputs.RemoteSenders = remoteSenders;
                RemoveNotExistingAssignments(_configuration);
                AppConfiguration.Save(_configuration, ConfigLocation);

                NotifyConfigurationChanged();

                MessageBox.Show(@"Configuration saved successfully", @"Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot save configuration. \nPlease make sure that file exists.", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void SaveSerialSenders(List<SerialSenderModel> serialSenders)
        {
            try
            {
                if (!_configurationValidator.ValidateSerialSenders(serialSenders))
                {
                    return;
                }

                _configuration.Outputs.SerialSenders = serialSenders;
                RemoveNotExistingAssignments(_configuration);
                AppConfiguration.Save(_configuration, ConfigLocation);

                NotifyConfigurationChanged();

                MessageBox.Show(@"Configuration saved successfully", @"Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot save configuration. \nPlease make sure that file exists.", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Stores the four values exactly as given, with no validation or range check. Assignment
        /// pruning is skipped because no directory or output changes here.
        /// </summary>
        public void SaveGeneralConfiguration(bool incrementalSending, bool validateConfiguration, int fileRetryDelay, int aliveInterval)
        {
            try
            {
                _configuration.IncrementalSending = incrementalSending;
                _configuration.ValidateConfiguration = validateConfiguration;
                _configuration.FaildFileRetryDelay = fileRetryDelay;
                _configuration.Outputs.AliveInterval = aliveInterval;
                AppConfiguration.Save(_configuration, ConfigLocation);

                NotifyConfigurationChanged();

                MessageBox.Show(@"Configuration saved successfully", @"Success", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception)
            {
                MessageBox.Show("Cannot save configuration. \nPlease make sure that file exists.", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// This runs only after the file has been written. If an observer throws, control goes to
        /// the calling save's catch block, which shows an error even though the save itself
        /// finished.
        /// </summary>
        private void NotifyConfigurationChanged()
        {
            foreach (var observer in _observers)
            {
                observer.ConfigurationChangedNotification();
            }
        }

        /// <summary>
        /// First checks for the JSON file one level above the application base directory, then for
        /// the differently named file inside it, and the first one found wins. If neither exists,
        /// the local path is still chosen and a warning is shown. The warning is skipped when the
        /// full path contains the text IDE anywhere, compared case-sensitively.
        /// </summary>
        private void FindConfiguration()
        {
            var baseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // GetFullPath resolves the .. segment, so the stored location is an absolute path.
            var smocConfigPath = Path.GetFullPath(Path.Combine(baseDirectory, @"..\DTIQFileRelayConfiguration.json"));
            var localPath = Path.GetFullPath(Path.Combine(baseDirectory, @"IXVEVOFileRelayConfiguration.json"));

            if (File.Exists(smocConfigPath))
            {
                ConfigLocation = smocConfigPath;
                return;
            }

            if (File.Exists(localPath))
            {
                ConfigLocation = localPath;
                return;
            }

            ConfigLocation = localPath;
            if (!ConfigLocation.Contains("IDE"))
            {
                MessageBox.Show(string.Format("Cannot locate configuration file. \nNew one will be created in local directory: \n{0} \n\nMake sure to copy it to the service folder.", ConfigLocation), @"Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Walks a copy of the assignments, with each output list copied too, so keys and list
        /// entries can be removed from the live dictionary without breaking the enumeration.
        /// Example: with assignments D1 to [S1, S9] and D2 to [S1], and only directory D1 and
        /// output S1 configured, D2 is dropped and D1 becomes [S1].
        /// </summary>
        private static void RemoveNotExistingAssignments(IAppConfiguration config)
        {
            foreach (var assignment in config.Assignments.ToDictionary(entry => entry.Key, entry => entry.Value.ToList()))
            {
                // Drops the whole entry when its directory name is no longer configured; its output
                // names go with it.
                if (config.Directories.All(d => d.Name != assignment.Key))
                {
                    config.Assignments.Remove(assignment.Key);
                    continue;
                }

                // An output name is kept only if some entry in config.Outputs has exactly that
                // Name. The filter reads the copied list, so the removals below do not disturb it.
                foreach (var value in assignment.Value.Where(value => config.Outputs.ToList().All(s => s.Name != value)))
                {
                    // List.Remove deletes only the first match. A name listed twice also appears
                    // twice in the copy, so each occurrence is removed in turn.
                    config.Assignments.FirstOrDefault(a => a.Key == assignment.Key).Value.Remove(value);
                }
            }
        }
    }
}
