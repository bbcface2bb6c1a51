/*
 * Two gender values: Male is zero and Female is one.
 */
namespace Syvetix.EEO
{
    public enum Gender
    {
        Male,
        Female
    }
}
