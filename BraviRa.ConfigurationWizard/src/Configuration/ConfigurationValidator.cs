/*
 * Checks the lists that ConfigurationManager is about to save. For every item, each method counts
 * the items with the same Name using case-sensitive string equality; the first name counted more
 * than once shows an error and returns false. Directories are also checked for an existing path,
 * which only warns, and remote senders must have a host or an IP address. An empty list passes
 * every check.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Senders;

namespace BraviRa.ConfigurationWizard.Configuration
{
    public class ConfigurationValidator
    {
        public bool ValidateDirectories(List<WatcherDirectory> directories)
        {
            foreach (var directory in directories)
            {
                // Two null names compare equal here, so they also count as duplicates.
                if (directories.Count(d => d.Name == directory.Name) > 1)
                {
                    MessageBox.Show(@"Directory " + directory.Name + ": Watcher names cannot be duplicated", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // Directory.Exists returns false instead of throwing for null, empty or invalid
                // paths. A missing path only warns and the loop continues, so several warnings can
                // appear before a later duplicate still makes the method return false.
                if (!Directory.Exists(directory.Path))
                {
                    MessageBox.Show(@"Directory: " + directory.Name + ": Path does not exists", @"Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            return true;
        }

        public bool ValidateDatabaseSenders(List<DatabaseSenderModel> databaseSenders)
        {
            foreach (var sender in databaseSenders)
            {
                if (databaseSenders.Count(d => d.Name == sender.Name) > 1)
                {
                    MessageBox.Show(@"Directory " + sender.Name + ": Watcher names cannot be duplicated", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        public static bool ValidateRemoteSenders(List<RemoteSenderModel> remoteSenders)
        {
            foreach (var sender in remoteSenders)
            {
                if (remoteSenders.Count(d => d.Name == sender.Name) > 1)
                {
                    MessageBox.Show(@"Sender " + sender.Name + ": Watcher names cannot be duplicated", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // Passes when either Host or Ip is non-empty; the format of neither value is
                // checked.
                if (string.IsNullOrEmpty(sender.Host) && string.IsNullOrEmpty(sender.Ip))
                {
                    MessageBox.Show(@"Sender " + sender.Name + ": Host or Ip address must be set", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        public bool ValidateSerialSenders(List<SerialSenderModel> serialSenders)
        {
            foreach (var sender in serialSenders)
            {
                if (serialSenders.Count(d => d.Name == sender.Name) > 1)
                {
                    MessageBox.Show(@"Directory " + sender.Name + ": Watcher names cannot be duplicated", @"Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }
    }
}
