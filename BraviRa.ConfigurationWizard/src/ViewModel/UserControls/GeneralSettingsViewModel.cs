/*
 * Copies four general settings from the loaded configuration into bindable properties and writes
 * them back together through the configuration manager when the save command runs. The properties
 * are plain auto-properties that raise no change notification, and nothing here reloads them after
 * construction.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BraviRa.ConfigurationWizard.Configuration;
using BraviRa.Objects.Models.Configurations.Interfaces;

namespace BraviRa.ConfigurationWizard.ViewModel.UserControls
{
    public class GeneralSettingsViewModel : ViewModelBase
    {
        private readonly ConfigurationManager _configurationManager;

        public GeneralSettingsViewModel(ConfigurationManager configurationManager)
        {
            SaveConfigurationCommand = new RelayCommand(Save);
            _configurationManager = configurationManager;

            var generalConfiguration = configurationManager.GetConfiguration();

            IncrementalSending = generalConfiguration.IncrementalSending;
            ValidateConfiguration = generalConfiguration.ValidateConfiguration;
            FailedFileRetryDelay = generalConfiguration.FaildFileRetryDelay;
            // AliveInterval is read from the Outputs section rather than the top level, yet it is
            // saved in the same call as the other three settings.
            AliveInterval = generalConfiguration.Outputs.AliveInterval;
        }

        public ICommand SaveConfigurationCommand { get; }

        public bool IncrementalSending { get; set; }

        public bool ValidateConfiguration { get; set; }

        public int FailedFileRetryDelay { get; set; }

        public int AliveInterval { get; set; }

        private void Save()
        {
            _configurationManager.SaveGeneralConfiguration(IncrementalSending, ValidateConfiguration, FailedFileRetryDelay, AliveInterval);
        }
    }
}
