/*
 * Lists eight ethnic-origin categories, numbered from zero in order.
 */
namespace Syvetix.EEO
{
    public enum EthnicOrigin
    {
        White,
        Hispanic,
        Black,
        NativeHawaiian,
        Asian,
        AmericanIndian,
        TwoOrMoreRaces,
        Other
    }
}
