// Stand-in for the form renderer's box list, which cannot be had here.
using System.Collections.Generic;

namespace Syvetix.Cosmos
{
    /// <summary>
    /// The boxes of one section of a form, in the order they were added.
    /// </summary>
    public class BoxInfoCollection
    {
        private readonly List<BoxInfo> boxes = new List<BoxInfo>();

        public void AddBoxInfo(string boxid, BoxInfo info)
        {
            this.boxes.Add(info);
        }

        public BoxInfo[] GetBoxInfos()
        {
            return this.boxes.ToArray();
        }
    }
}
