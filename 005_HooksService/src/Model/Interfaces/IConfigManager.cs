/*
 * Declares configuration access: locating the folder, loading, reading values by key and parsing
 * log levels.
 */
namespace HooksService.Model.Interfaces
{
    public interface IConfigManager
    {
        string GetConfigFolder();
        string GetConfigValue(string key);

        LogLevel ParseLevel(string level);
        bool LoadConfig();
    }
}
