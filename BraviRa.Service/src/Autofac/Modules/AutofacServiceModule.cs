/*
 * Autofac module, picked up by AutofacBuilder's assembly scan, that registers FileRelayService
 * through RegisterSingleton.
 */
using Autofac;
using BraviRa.Objects.Autofac;

namespace BraviRa.Service.Autofac.Modules
{
    public class AutofacServiceModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterSingleton<FileRelayService>();
        }
    }
}
