/*
 * Internal contract with two bool checks on an IAppConfiguration: an initial check and a parameter
 * check.
 */
using BraviRa.Objects.Models.Configurations.Interfaces;

namespace BraviRa.Validators.Interfaces
{
    internal interface IConfigurationValidator
    {
        bool InitialCheckConfiguration(IAppConfiguration appConfiguration);
        bool CheckConfigurationParameters(IAppConfiguration appConfiguration);
    }
}
