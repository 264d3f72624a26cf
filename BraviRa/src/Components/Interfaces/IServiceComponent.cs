/*
 * Contract with two parameterless void operations, Start and Stop, and no properties.
 */
namespace BraviRa.Components.Interfaces
{
    public interface IServiceComponent
    {
        void Start();
        void Stop();
    }
}
