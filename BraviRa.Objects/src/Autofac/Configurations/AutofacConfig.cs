using Autofac;

namespace BraviRa.Objects.Autofac.Configurations;

/// <summary>
/// One builder and one container per process: modules register on the builder, and the first
/// GetContainer builds it.
/// </summary>
public static class AutofacConfig
{
    private static readonly object SyncObject = new();
    private static readonly ContainerBuilder Builder = new();
    private static IContainer _container;

    public static ContainerBuilder GetBuilder()
    {
        return Builder;
    }

    public static IContainer GetContainer()
    {
        lock (SyncObject)
        {
            return _container ??= Builder.Build();
        }
    }
}
