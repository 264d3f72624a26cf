/*
 * Builds the main window and shows in its label the configuration location reported by a new
 * configuration manager once that manager has loaded the configuration.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using BraviRa.ConfigurationWizard.Configuration;


namespace BraviRa.ConfigurationWizard
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            var configurationManager = new ConfigurationManager();

            // Called before ConfigLocation is read, and the configuration it returns is not kept.
            configurationManager.GetConfiguration();

            ConfigLabel.Content = configurationManager.ConfigLocation;
        }
    }
}
