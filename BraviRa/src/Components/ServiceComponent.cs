/*
 * Starts and stops the whole service. Start validates configuration, then launches watchers,
 * sender initialization and the two message-processing loops as four concurrent tasks. Stop shuts
 * those components down, cancels the shared token and waits for the tasks to end. Start must run
 * before Stop, since Stop waits on the tasks that Start stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraviRa.Components.Interfaces;
using BraviRa.Models.Contents.Interfaces;
using static BraviRa.Objects.Models.Logger.Logger;

namespace BraviRa.Components;

internal class ServiceComponent : IServiceComponent
{
    private readonly IServiceComponentContent _serviceComponentContent;
    private IEnumerable<Task>? _tasks;

    public ServiceComponent(IServiceComponentContent serviceComponentContent)
    {
        _serviceComponentContent = serviceComponentContent;
    }

    /// <summary>
    /// All four delegates start at once on the task scheduler with no ordering among them, so
    /// sender initialization can still be running while watchers and processors begin work.
    /// </summary>
    private IEnumerable<Task> InitializeTasks()
    {
        return new List<Task>
        {
            Task.Factory.StartNew(_serviceComponentContent.WatcherComponent.StartWatchers),
            Task.Factory.StartNew(_serviceComponentContent.SenderComponent.InitializeSenders),
            Task.Factory.StartNew(_serviceComponentContent.ProcessorComponent.GetMessagesProcess),
            Task.Factory.StartNew(_serviceComponentContent.ProcessorComponent.ProcessingMessagesProcess)
        };
    }

    public void Start()
    {
        try
        {
            // A failed initial check ends Start without starting any task.
            if (!_serviceComponentContent.ConfigurationValidator.InitialCheckConfiguration(_serviceComponentContent.AppConfiguration))
            {
                return;
            }

            // Parameter validation only logs its outcome; the service starts whether it passes or
            // not.
            if (_serviceComponentContent.AppConfiguration.ValidateConfiguration)
            {
                if (!_serviceComponentContent.ConfigurationValidator.CheckConfigurationParameters(_serviceComponentContent.AppConfiguration))
                {
                    Warn("Configuration validation not passed");
                }
                else
                {
                    Info("Configuration validation passed");
                }
            }

            Trace("Starting tasks...");
            _tasks = InitializeTasks();
            Info("Service started");
        }
        catch (Exception ex)
        {
            Error(ex, "Cannot start service");
        }
    }

    public void Stop()
    {
        try
        {
            _serviceComponentContent.WatcherComponent.StopWatchers();
            _serviceComponentContent.SenderComponent.StopSenders();
            _serviceComponentContent.ProcessorComponent.Stop();
            // The token is cancelled only after each component's own stop call, and WaitAll then
            // blocks until all four tasks finish; a faulted task surfaces as an
            // AggregateException, which the catch below logs.
            _serviceComponentContent.CancellationToken.Cancel();

            Task.WaitAll(_tasks!.ToArray());
        }
        catch (Exception ex)
        {
            Error(ex, "Cannot stop service");
        }
    }
}
