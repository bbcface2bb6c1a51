// Stand-in for the CD burner component's event types, which cannot be had here.

namespace XPBurn
{
    /// <summary>
    /// Burn progress: steps done out of the total.
    /// </summary>
    public delegate void NotifyCDProgress(int nCompletedSteps, int nTotalSteps);

    /// <summary>
    /// End of a burn; status 0 is success.
    /// </summary>
    public delegate void NotifyCompletionStatus(uint status);
}
