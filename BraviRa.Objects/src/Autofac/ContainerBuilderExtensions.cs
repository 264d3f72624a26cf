/*
 * Shortcuts that register a type with Autofac as a single instance, exposed either as itself or as
 * one interface.
 */
using Autofac;

namespace BraviRa.Objects.Autofac;

public static class ContainerBuilderExtensions
{
    public static void RegisterSingleton<T>(this ContainerBuilder builder)
    {
        builder.RegisterType<T>().AsSelf().SingleInstance();
    }

    public static void RegisterSingleton<TImplementation, TInterface>(this ContainerBuilder builder) where TImplementation : TInterface
    {
        // Only TInterface resolves, not TImplementation itself.
        builder.RegisterType<TImplementation>().As<TInterface>().SingleInstance();
    }
}
