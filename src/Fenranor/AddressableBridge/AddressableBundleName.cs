/*
 * Holds the path prefix for battle map Addressable bundle entries.
 */
namespace Fenranor.AddressableBridge
{
    public static class AddressableBundleName
    {
        public const string BattleMaps = "battle-maps/";
    }
}
