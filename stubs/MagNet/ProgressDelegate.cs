// Stand-in for the licensed mag-media engine's progress callback type, which cannot be had here.

namespace SyveTix
{
    /// <summary>
    /// Progress of one engine phase: ticks done out of total.
    /// </summary>
    public delegate void ProgressDelegate(string phase, long ticks, long total);
}
