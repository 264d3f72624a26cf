/*
 * Registers application services with Autofac: every type in the executing assembly is exposed
 * under the interface whose name ends with its own name, and the five listed services are then
 * registered through the RegisterSingleton helper.
 */
using Autofac;
using BraviRa.Factories;
using BraviRa.Factories.Interfaces;
using BraviRa.Objects.Autofac;
using BraviRa.Sender.Utilities.Abstractions;
using BraviRa.Services.Transfer;
using BraviRa.Utilities;
using BraviRa.Utilities.Interfaces;
using System.Linq;
using System.Reflection;

namespace BraviRa.Autofac.Modules
{
    public class AutofacAppModule : global::Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            // FileManager matches IFileManager because "IFileManager" ends with "FileManager"; if
            // two interfaces of one type both match, Single throws.
            builder.RegisterAssemblyTypes(Assembly.GetExecutingAssembly())
                .Where(t => t.GetInterfaces().Any(i => i.Name.EndsWith(t.Name)))
                .As(t => t.GetInterfaces().Single(i => i.Name.EndsWith(t.Name)));

            builder.RegisterSingleton<MessageCreator, IMessageCreator>();
            builder.RegisterSingleton<TransferList, ITransferList>();
            builder.RegisterSingleton<StorageGuardian, IStorageGuardian>();
            builder.RegisterSingleton<SenderFactory, ISenderFactory>();
            builder.RegisterSingleton<DirectoryFilesLister, IDirectoryFilesLister>();
        }
    }
}
