// Stand-in for the form renderer's view styles, which cannot be had here.

namespace Syvetix.Cosmos
{
    /// <summary>
    /// How MetaBox sizes the page.
    /// </summary>
    public enum ViewStyles
    {
        FitToWidth
    }
}
