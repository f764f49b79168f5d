/*
 * Holds the "platform" key, the same text as SettingName.Platform.
 */
namespace Minotec.BenchmarkUtility
{
    public class PlatformName
    {
        public const string Platform = "platform";
    }
}
