// Stand-in for the maker's SDK configurator contract (Wit.SDK.Modular.Sensor.Modular.Configurator).
namespace Wit.SDK.Modular.Sensor.Modular.Configurator.Interface
{
    /// <summary>
    /// A device configurator that the config window hosts.
    /// </summary>
    public interface IConfigurator
    {
    }
}
