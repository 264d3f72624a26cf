/*
 * Sets up the Autofac container by registering every Autofac module found in four assemblies
 * through the builder returned by AutofacConfig.GetBuilder(). It then returns the container from
 * AutofacConfig.GetContainer(). Program calls this once at startup.
 */
using Autofac;
using BraviRa.Autofac.Modules;
using BraviRa.Objects.Autofac.Configurations;
using BraviRa.Objects.Autofac.Modules;
using BraviRa.Sender.Autofac.Modules;
using BraviRa.Service.Autofac.Modules;

namespace BraviRa.Service.Autofac.Builders
{
    public static class AutofacBuilder
    {
        public static IContainer Build()
        {
            // Register other modules
            AutofacConfig.GetBuilder().RegisterAssemblyModules(typeof(AutofacObjectsModule).Assembly);
            AutofacConfig.GetBuilder().RegisterAssemblyModules(typeof(AutofacSenderModule).Assembly);
            AutofacConfig.GetBuilder().RegisterAssemblyModules(typeof(AutofacServiceModule).Assembly);
            AutofacConfig.GetBuilder().RegisterAssemblyModules(typeof(AutofacAppModule).Assembly);

            

            // Called only after all four assembly scans, so the modules have been registered
            // before the container is requested.
            return AutofacConfig.GetContainer();
        }
    }
}
