/*
 * Entry point that builds the Autofac container and resolves FileRelayService from it. The service
 * runs in a console when the session is interactive, otherwise under the service control manager.
 */
using System;
using System.ServiceProcess;
using Autofac;
using BraviRa.Objects.Models.Logger;
using BraviRa.Service.Autofac.Builders;

namespace BraviRa.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            
            try
            {
                Logger.Info("Preparing service to start");

                var container = AutofacBuilder.Build();

                var service = container.Resolve<FileRelayService>();

                // True when started from a console or debugger, false when the service control
                // manager starts the process.
                if (Environment.UserInteractive)
                {
                    service.OnStartConsole();
                }
                else
                {
                    ServiceBase.Run(service);
                }
            }
            catch (Exception ex)
            {
                // Startup and run failures are logged here and not rethrown, so Main returns
                // normally afterwards.
                Logger.Error(ex.ToString());
            }
        }
    }
}
