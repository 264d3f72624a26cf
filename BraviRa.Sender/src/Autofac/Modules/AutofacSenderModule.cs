using Autofac;
using BraviRa.Objects.Autofac;
using BraviRa.Sender.Utilities;
using BraviRa.Sender.Utilities.Abstractions;

namespace BraviRa.Sender.Autofac.Modules
{
    public class AutofacSenderModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // A module registered later may give IAliveCreator a fuller implementation.
            builder.RegisterSingleton<AliveCreator, IAliveCreator>();
        }
    }
}
