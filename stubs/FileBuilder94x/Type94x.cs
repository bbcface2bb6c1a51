// Stand-in for the 94x file builder's form type, which cannot be had here.

namespace Syvetix.FileBuilder
{
    /// <summary>
    /// The federal 94x return a file is built for.
    /// </summary>
    public enum Type94x
    {
        _940,
        _941
    }
}
