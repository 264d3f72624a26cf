/*
 * Registers ConfigurationManager and the three tab view models in MVVM Light's default SimpleIoc
 * container, and gives each view model a property that bindings can resolve.
 */
using GalaSoft.MvvmLight.Ioc;
using BraviRa.ConfigurationWizard.Configuration;
using BraviRa.ConfigurationWizard.ViewModel.UserControls;

namespace BraviRa.ConfigurationWizard.ViewModel
{
    /// <summary>
    /// Application resource that hands the tabs their view models, which share one
    /// ConfigurationManager.
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            SimpleIoc.Default.Register<ConfigurationManager>();
            SimpleIoc.Default.Register<DirectoriesViewModel>();
            SimpleIoc.Default.Register<DatabaseSendersViewModel>();
            SimpleIoc.Default.Register<GeneralSettingsViewModel>();
        }

        /// <summary>
        /// GetInstance builds the view model on first use and returns that same instance
        /// afterwards, so every view bound to Directories shares one.
        /// </summary>
        public DirectoriesViewModel Directories => SimpleIoc.Default.GetInstance<DirectoriesViewModel>();

        public DatabaseSendersViewModel DatabaseSenders => SimpleIoc.Default.GetInstance<DatabaseSendersViewModel>();

        public GeneralSettingsViewModel GeneralSettings => SimpleIoc.Default.GetInstance<GeneralSettingsViewModel>();
    }
}
