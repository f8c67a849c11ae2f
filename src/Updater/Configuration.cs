/*
 * Holds one process-wide Configuration_Versino_1 instance in a static field.
 */
namespace Updater
{
    public static class Configuration
    {
        public static ConfigurationBase.Configuration_Versino_1 Version_1;
    }
}
