/*
 * Runs the built service as a child process in an isolated folder, for end-to-end tests. The
 * constructor copies the test output binaries into a fresh folder and can write a configuration
 * there. Start launches mono-service and blocks until a given text shows in the log. WaitForLog,
 * Storage and Stored read the log and the storage file, which the service may be writing at the
 * same moment. Stop sends SIGTERM so the service shuts down in order; Dispose kills a process that
 * is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BraviRa.Objects.Models.Configurations;
using Newtonsoft.Json.Linq;

namespace BraviRa.Tests.Service;

/// <summary>
/// The built service in a folder of the test's own, started as the README says
/// (mono-service --no-daemon) and stopped with SIGTERM.
/// </summary>
public sealed class ServiceHost : IDisposable
{
    private Process _process;

    public ServiceHost(AppConfiguration configuration = null)
    {
        // Folder lies inside Root, so directories made by CreateDirectory are siblings of the
        // service folder, not inside it.
        Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        Folder = Directory.CreateDirectory(Path.Combine(Root, "service")).FullName;
        // Only top-level files are copied, and .json and .log files are skipped. A configuration,
        // storage or log left in the output folder therefore never reaches the test's service.
        foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => !f.EndsWith(".json") && !f.EndsWith(".log")))
            File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
        if (configuration != null)
            AppConfiguration.Save(configuration, Path.Combine(Folder, "IXVEVOFileRelayConfiguration.json"));
    }

    public string Root { get; }

    public string Folder { get; }

    public string StoragePath => Path.Combine(Folder, "FileStorage.json");

    /// <summary>
    /// The log reads as empty until the service has created it, so waits just keep polling.
    /// </summary>
    public string Log => File.Exists(Path.Combine(Folder, "BraviRa.log")) ? ReadShared(Path.Combine(Folder, "BraviRa.log")) : string.Empty;

    public string CreateDirectory(string name) => System.IO.Directory.CreateDirectory(Path.Combine(Root, name)).FullName;

    public ServiceHost Start(string waitFor = "Service started")
    {
        // The lock file lives in the test's folder, so services from parallel tests don't share a
        // lock.
        _process = Process.Start(new ProcessStartInfo("mono-service", $"--no-daemon -l:{Path.Combine(Folder, "lock")} BraviRa.Service.exe")
        {
            WorkingDirectory = Folder, UseShellExecute = false, RedirectStandardOutput = true
        });
        // Standard output is redirected and read asynchronously so that a full pipe cannot block
        // the service.
        _process.BeginOutputReadLine();
        WaitForLog(waitFor);
        return this;
    }

    public void WaitForLog(string text, int seconds = 30) => Helpers.WaitUntil(() => Log.Contains(text), seconds);

    public JArray Storage() => JArray.Parse(ReadShared(StoragePath));

    public JToken Stored(string name) => Storage().FirstOrDefault(f => (string)f["Name"] == name);

    public void Stop()
    {
        // kill -TERM delivers SIGTERM to mono-service. The method then waits up to 30000 ms for
        // the service to exit.
        Process.Start("kill", $"-TERM {_process.Id}").WaitForExit();
        _process.WaitForExit(30000);
    }

    public void Dispose()
    {
        // This is false when Start was never called, since _process is still null.
        if (_process is { HasExited: false })
            _process.Kill();
    }

    private static string ReadShared(string path)
    {
        // Sharing ReadWrite and Delete lets the file be read while the service still writes,
        // replaces or deletes it.
        using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
        return reader.ReadToEnd();
    }
}
