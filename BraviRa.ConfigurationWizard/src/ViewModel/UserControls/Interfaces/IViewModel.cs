/*
 * ConfigurationManager calls this on each registered view model after every save that writes the
 * configuration file.
 */
namespace BraviRa.ConfigurationWizard.ViewModel.UserControls.Interfaces
{
    public interface IViewModel
    {
        void ConfigurationChangedNotification();
    }
}
