/*
 * Validates a loaded application configuration made of directory watchers, remote, database and
 * serial senders, and the assignments that map each watcher name to sender names. The validation
 * also changes the configuration: entries that fail several of the checks get their Enabled flag
 * cleared in place, so later checks and callers see the reduced set. CheckConfigurationParameters
 * runs the checks in a fixed order (directories, remote senders, database senders, assignments,
 * serial senders) and combines their results without short-circuiting. Remote, database and serial
 * checks open real connections or ports, so the result depends on the network and machine state at
 * call time.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BraviRa.Objects.Enums;
using BraviRa.Objects.Models.Configurations.Directories;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Models.Configurations.Senders;
using BraviRa.Objects.Models.Logger;
using BraviRa.Validators.Interfaces;

namespace BraviRa.Validators
{
    /// <summary>
    /// All checks are static and keep no state of their own; the only state they share is the
    /// configuration passed in, which they both read and modify.
    /// </summary>
    internal class ConfigurationValidator : IConfigurationValidator
    {
        /// <summary>
        /// Checks initial app configuration factory
        /// </summary>
        public bool InitialCheckConfiguration(IAppConfiguration appConfiguration)
        {
            // Only checks that the configuration is not the default fallback; none of the
            // parameter checks run here.
            return ConfigurationIsLoaded(appConfiguration);
        }


        /// <summary>
        /// Checks whole configuration parameters
        /// </summary>
        public bool CheckConfigurationParameters(IAppConfiguration appConfiguration)
        {
            Logger.Info("Validating configuration...");

            // Directories go first because they may disable watchers, and the remote check then
            // treats senders whose only watchers were disabled as unassigned.
            var result = CheckDirectories(appConfiguration);

            // Each check is called unconditionally rather than joined with &&, so a failure in one
            // does not suppress the warnings from the others.
            if (!CheckRemoteSenders(appConfiguration))
            {
                result = false;
            }

            if (!CheckDatabaseSenders(appConfiguration))
            {
                result = false;
            }

            // This runs after the remote check, so a sender disabled there is reported here again
            // as not enabled.
            if (!CheckAssignments(appConfiguration))
            {
                result = false;
            }

            if (!CheckSerialSenders(appConfiguration))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Checks if the watchers assignments are correct
        /// </summary>
        private static bool CheckAssignments(IAppConfiguration appConfiguration)
        {
            Logger.Trace("Validating watcher-sender assignments...");
            bool result = true;
            // A null map fails at once; an empty one passes because the loop never runs.
            if (appConfiguration.Assignments == null)
            {
                Logger.Warn("No assignments defined");
                return false;
            }
            foreach (var assignment in appConfiguration.Assignments)
            {
                // The ?. chain yields null when Directories is null, and null != true counts as
                // not found. A missing watcher is reported, but its destinations are still
                // checked.
                if (appConfiguration.Directories?.Select(d => d.Name).Contains(assignment.Key) != true)
                {
                    Logger.Warn(@"Wrong assignment: Watcher: {AssignmentKey} does not exists", assignment.Key);
                    result = false;
                }
                foreach (var destination in assignment.Value)
                {
                    // A destination name is looked up in the remote, database and serial lists in
                    // turn. Only if all three miss or are null is it reported as unknown, and
                    // continue skips the enabled check for it.
                    if (appConfiguration.Outputs.RemoteSenders?.Select(d => d.Name).Contains(destination) != true)
                    {
                        if (appConfiguration.Outputs.DatabaseSenders?.Select(d => d.Name).Contains(destination) != true)
                        {
                            if (appConfiguration.Outputs.SerialSenders?.Select(d => d.Name).Contains(destination) != true)
                            {
                                Logger.Warn("Wrong assignment: Sender: {Destination} does not exists", destination);
                                result = false;
                                continue;
                            }
                        }
                    }
                    // Names are matched per list, so one enabled sender with that name in any list
                    // is enough. For example, a name that is a disabled remote sender and also an
                    // enabled serial sender passes.
                    if (appConfiguration.Outputs.RemoteSenders?.FirstOrDefault(d => d.Name == destination)?.Enabled == true ||
                        appConfiguration.Outputs.DatabaseSenders?.FirstOrDefault(d => d.Name == destination)?.Enabled == true ||
                        appConfiguration.Outputs.SerialSenders?.FirstOrDefault(d => d.Name == destination)?.Enabled == true
                        )
                    {
                        continue;
                    }
                    Logger.Warn("Wrong assignment: Sender: {Destination} is not enabled", destination);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Confirms if configuration file did load properly, this means correct path and file existence
        /// </summary>
        private static bool ConfigurationIsLoaded(IAppConfiguration appConfiguration)
        {
            // True Default marks a configuration that did not come from the file, and makes this
            // return false.
            if (appConfiguration.Default)
            {
                Logger.Warn("Configuration file did not load properly");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Confirms that directories are valid
        /// </summary>
        private static bool CheckDirectories(IAppConfiguration appConfiguration)
        {
            Logger.Trace("Validating enabled directory watchers...");
            bool result = true;
            // A null Directories fails and returns before ConfrimValidDirectoryAssigment reads
            // Assignments.
            if (appConfiguration.Directories == null)
            {
                Logger.Warn("No dictionary watcher are defined");
                return false;
            }
            // Where is evaluated lazily, so a directory disabled earlier in this loop, for example
            // as a duplicate, is skipped when its turn comes.
            foreach (var directory in appConfiguration.Directories.Where(x => x.Enabled))
            {
                // This runs before the sender checks, so it sees the senders' Enabled flags as
                // loaded, not as CheckRemoteSenders will leave them.
                if (!ConfrimValidDirectoryAssigment(appConfiguration, directory.Name))
                {
                    Logger.Warn(@"{DirectoryName} does not have any valid assigments and will be disabled", directory.Name);
                    directory.Enabled = false;
                    result = false;
                }
                // The assignment and path checks are independent, so one directory can log both
                // warnings; the duplicate check is reached only when the path exists.
                if (!Directory.Exists(directory.Path))
                {
                    Logger.Warn(@"Path {DirectoryPath} does not exists, directory {directory.Name} will be disabled", directory.Path, directory.Name);
                    directory.Enabled = false;
                    result = false;
                }
                else if (appConfiguration.Directories.FindAll(x => x.Name == directory.Name && x.Enabled).Count > 1)
                {
                    // FindAll counts the enabled directories with this name at this moment. With
                    // two enabled watchers named D, the first sees a count of 2 and is disabled,
                    // and the second then sees 1 and stays.
                    Logger.Warn(@"Duplicated directory name {DirectoryName} and will be disabled", directory.Name);
                    directory.Enabled = false;
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks if remote connections are available
        /// </summary>
        private static bool CheckRemoteSenders(IAppConfiguration appConfiguration)
        {
            Logger.Trace("Validating enabled remote senders...");
            bool result = true;
            // Unlike Directories and Assignments, a missing remote list is valid and passes.
            if (appConfiguration.Outputs.RemoteSenders == null)
            {
                return true;
            }
            foreach (var sender in appConfiguration.Outputs.RemoteSenders.Where(x => x.Enabled))
            {
                // A sender with neither host nor IP cannot be checked further; having either one
                // is enough to continue.
                if (string.IsNullOrEmpty(sender.Host) && string.IsNullOrEmpty(sender.Ip))
                {
                    Logger.Warn("IP or Host not configured: {SenderName}, disabling", sender.Name);
                    sender.Enabled = false;
                    result = false;
                    continue;
                }

                // Computed before the || below, which would skip it whenever the host resolves;
                // ValidateIPv4 also records IpValidationResult on the sender.
                var validIP = ValidateIPv4(sender);

                // Either a resolvable host or a well-formed IP address lets the sender go on to
                // the duplicate and reachability checks.
                if (ValidateHost(sender.Host) || validIP)
                {
                    // A duplicate destination is disabled, while an unreachable one only makes the
                    // result false and keeps the sender enabled.
                    if (!CheckRemoteSenderDestinations(sender, appConfiguration))
                    {
                        result = false;
                        sender.Enabled = false;
                        // The log shows Host when set and Ip otherwise, the same choice
                        // CheckRemoteConnection makes.
                        var destination = string.IsNullOrEmpty(sender.Host) ? sender.Ip : sender.Host;
                        Logger.Warn("Destination {Destination}:{SenderPort} is duplicated and will be disabled", destination, sender.Port);
                    }
                    else if (!CheckRemoteConnection(sender))
                    {
                        result = false;
                        var destination = string.IsNullOrEmpty(sender.Host) ? sender.Ip : sender.Host;
                        Logger.Warn("{Destination}:{SenderPort} is not available", destination, sender.Port);
                    }
                }
                else
                {
                    result = false;
                    sender.Enabled = false;
                    Logger.Warn("Wrong destination in sender: {SenderName}, disabling", sender.Name);
                }
                // Runs for every enabled sender, including one just disabled above, and depends on
                // the watcher flags CheckDirectories left.
                if (!ConfrimValidSenderAssigment(appConfiguration, sender.Name))
                {
                    Logger.Warn(@"{SenderName} does not have any valid assigments and will be disabled", sender.Name);
                    result = false;
                    sender.Enabled = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Dns.GetHostAddresses returns a literal IP string as its own address without a lookup, so
        /// an address placed in Host also passes. Any exception is logged and turned into false.
        /// </summary>
        private static bool ValidateHost(string senderHost)
        {
            try
            {
                Dns.GetHostAddresses(senderHost);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Cannot resolve host {SenderHost}", senderHost);
                return false;
            }
        }

        /// <summary>
        /// Checks if remote connections are duplicated
        /// </summary>
        private static bool CheckRemoteSenderDestinations(RemoteSenderModel sender, IAppConfiguration appConfiguration)
        {
            // Enabled senders sharing type, Ip, Host and Port but with a different name count as
            // duplicates. Of such a pair only the first is disabled, so the second one stays.
            return !appConfiguration.Outputs.RemoteSenders.Any(x => x.Enabled && x.Name != sender.Name &&
                                                                    x.SenderType == sender.SenderType &&
                                                                    x.Ip == sender.Ip &&
                                                                    x.Host == sender.Host &&
                                                                    x.Port == sender.Port);
        }

        /// <summary>
        /// Checks if remote connection is available
        /// </summary>
        private static bool CheckRemoteConnection(RemoteSenderModel sender)
        {
            try
            {
                // An empty Host selects Ip; otherwise Host is used and Ip is ignored.
                if (string.IsNullOrEmpty(sender.Host))
                {
                    switch (sender.SenderType)
                    {
                        case SenderType.Tcp:
                            // TcpClient.Connect performs a real handshake, so a closed port or an
                            // unreachable peer throws and yields false.
                            using (var tcpClient = new TcpClient())
                                tcpClient.Connect(sender.Ip, sender.Port);
                            break;
                        case SenderType.Udp:
                            // UDP is connectionless: Connect only fixes the default remote
                            // endpoint and sends nothing, so this proves only that the address and
                            // port are accepted, not that anything is listening.
                            var udpClient = new UdpClient();
                            udpClient.Connect(sender.Ip, sender.Port);
                            udpClient.Close();
                            break;
                    }
                }
                else
                {
                    switch (sender.SenderType)
                    {
                        case SenderType.Tcp:
                            // This constructor resolves the host and connects immediately, so it
                            // fails the same way as Connect above.
                            var tcpClient = new TcpClient(sender.Host, sender.Port);
                            tcpClient.Close();
                            break;
                        case SenderType.Udp:
                            UdpClient udpClient = new UdpClient(sender.Host, sender.Port);
                            udpClient.Close();
                            break;
                    }
                }
                // A SenderType other than Tcp or Udp matches no case and is reported as available.
                return true;
            }
            catch (Exception)
            {
                // Every failure, including a port outside 0 to 65535 or an unresolvable host, ends
                // here as unavailable.
                return false;
            }
        }

        private static bool ValidateIPv4(RemoteSenderModel sender)
        {
            // A missing IP also sets IpValidationResult to false, so the flag reflects the latest
            // check.
            if (string.IsNullOrEmpty(sender.Ip))
            {
                sender.IpValidationResult = false;
                return false;
            }
            var addressDigits = sender.Ip.Split('.');
            var result = addressDigits.Length == 4 &&
                         addressDigits.All(r => byte.TryParse(r, out _));
            sender.IpValidationResult = result;
            return result;
        }

        /// <summary>
        /// Confirms if database sender is available
        /// </summary>
        private static bool CheckDatabaseSenders(IAppConfiguration appConfiguration)
        {
            Logger.Trace("Validating enabled database senders...");
            bool result = true;
            // A null list passes.
            if (appConfiguration.Outputs.DatabaseSenders == null)
            {
                return true;
            }
            foreach (var sender in appConfiguration.Outputs.DatabaseSenders.Where(x => x.Enabled))
            {
                // A failed connection only makes the result false; the sender stays enabled.
                if (!CheckDatabaseConnection(sender.ConnectionString))
                {
                    Logger.Warn(@"Server: {SenderServerName} is not available", sender.ServerName);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Ckecks database connection
        /// </summary>
        private static bool CheckDatabaseConnection(string connectionString)
        {
            try
            {
                // Any exception counts as unavailable, an invalid connection string format too.
                using (var connection = new SqlConnection(connectionString))
                {
                    // Open makes the actual round trip to the server; the using block disposes the
                    // connection even when an exception skips Close.
                    connection.Open();
                    connection.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Confirms if serial port sender is available
        /// </summary>
        private static bool CheckSerialSenders(IAppConfiguration appConfiguration)
        {
            Logger.Trace("Validating enabled remote senders...");
            bool result = true;
            // A null list passes.
            if (appConfiguration.Outputs.SerialSenders == null)
            {
                return true;
            }
            foreach (var sender in appConfiguration.Outputs.SerialSenders.Where(x => x.Enabled))
            {
                try
                {
                    // Opening the port is the availability test: a port that does not exist or is
                    // held by another process throws and is reported, and the sender keeps its
                    // Enabled flag.
                    var serialPort = new SerialPort(sender.PortName);
                    serialPort.Open();
                    serialPort.Close();
                }
                catch (Exception)
                {
                    Logger.Warn(@"Serial port: {SenderName}: {SenderPortName} is not available", sender.Name, sender.PortName);
                    result = false;
                }
            }
            return result;
        }


        /// <summary>
        /// Confirms that watcher has valid sender assigment 
        /// </summary>
        private static bool ConfrimValidDirectoryAssigment(IAppConfiguration appConfiguration, string name)
        {
            // A watcher counts as assigned if its assignment lists an enabled sender: a remote one
            // with a non-zero port and a host or IP, a database one or a serial one.
            return appConfiguration.Assignments.Any(a =>
                a.Key == name &&
                (appConfiguration.Outputs.RemoteSenders?.Any(s => s.Enabled && s.Port != 0 &&
                                                              (!string.IsNullOrEmpty(s.Host) ||
                                                               !string.IsNullOrEmpty(s.Ip)) &&
                                                              a.Value.Any(x => x == s.Name)) == true ||
                 appConfiguration.Outputs.DatabaseSenders?.Any(s => s.Enabled && a.Value.Contains(s.Name)) == true ||
                 appConfiguration.Outputs.SerialSenders?.Any(s => s.Enabled && a.Value.Contains(s.Name)) == true));
        }

        /// <summary>
        /// Confirms that sender has valid watcher assigment 
        /// </summary>
        private static bool ConfrimValidSenderAssigment(IAppConfiguration appConfiguration, string name)
        {
            // A sender counts as assigned if some assignment lists its name and the watcher named
            // by that key is enabled. FirstOrDefault takes the first directory with that name, and
            // a missing directory or a null list counts as not enabled.
            return appConfiguration.Assignments.Any(a =>
                a.Value.Contains(name) && (appConfiguration.Directories?.FirstOrDefault(d => d.Name == a.Key)?.Enabled ?? false));
        }
    }
}
