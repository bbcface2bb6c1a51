/*
 * Two marital-status values: Single is zero, Married is one.
 */
namespace Syvetix.EEO
{
    public enum MaritalStatus
    {
        Single,
        Married
    }
}
