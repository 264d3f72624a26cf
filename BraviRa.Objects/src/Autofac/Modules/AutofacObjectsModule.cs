/*
 * Autofac module that puts the shared tokens and the loaded configuration into the container, one
 * instance of each.
 */
using Autofac;
using BraviRa.Objects.Models.Configurations;
using BraviRa.Objects.Models.Configurations.Interfaces;
using BraviRa.Objects.Tokens;
using BraviRa.Objects.Tokens.Interfaces;

namespace BraviRa.Objects.Autofac.Modules;

public class AutofacObjectsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // Watchers, guardian, processor and senders share one of each.
        builder.RegisterSingleton<CancellationToken, ICancellationToken>();
        builder.RegisterSingleton<ManualResetToken, IManualResetToken>();
        builder.RegisterSingleton<AutoResetToken, IAutoResetToken>();
        // The file is read once, on first resolve, and every consumer then gets that object; a
        // missing or unreadable file gives a Default configuration instead of an exception.
        builder.Register(_ => AppConfiguration.Load()).As<IAppConfiguration>().SingleInstance();
    }
}
