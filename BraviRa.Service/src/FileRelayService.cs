/*
 * Windows service host that passes start and stop requests to an injected IServiceComponent and
 * logs each transition. It can also run from a console, where it starts at once and stops after a
 * key press.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;
using BraviRa.Components.Interfaces;
using BraviRa.Objects.Models.Logger;

namespace BraviRa.Service
{
    public class FileRelayService : ServiceBase
    {

        #region Components

        private readonly IServiceComponent _serviceComponent;

        #endregion

        /// <summary>
        /// Designer container created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;

        public FileRelayService(IServiceComponent serviceComponent)
        {
            // This call is required by the designer.
            InitializeComponent();

            _serviceComponent = serviceComponent;
        }

        protected override void OnStart(string[] args)
        {
            Logger.Info("Starting service...");
            _serviceComponent.Start();
        }

        protected override void OnStop()
        {
            Logger.Info("Stopping service...");
            _serviceComponent.Stop();
            Logger.Info("Service stopped");
        }

        /// <summary>
        /// Console mode passes null as the start arguments, then blocks on Console.ReadKey so the
        /// component runs until a key is pressed.
        /// </summary>
        internal void OnStartConsole()
        {
            Console.WriteLine(@"Press any key to exit...");
            OnStart(null);
            Console.ReadKey();
            OnStop();
        }

        /// <summary>
        /// Disposes the designer container only when called with disposing true and after it has
        /// been created, then lets ServiceBase release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }

    }
}
