using System;
using System.Collections;

namespace Syvetix.StandAloneFiler
{
    /// <summary>
    /// MessageInfo holds error and warning informaiton for a filing.
    /// </summary>
    [Serializable]
    public class MessageInfo
    {
        public MessageInfo()
        {
            this.Messages = new Hashtable();
            this.Order = new ArrayList();
        }

        /// <summary>
        /// A dictionary containing the error groupings for this filing with an array
        /// list of messages associated with the group.
        /// </summary>
        public Hashtable Messages;

        /// <summary>
        /// An array of strings representing the sections of messages.
        /// </summary>
        public ArrayList Order;

        /// <summary>
        /// Takes the given collections as they are; null arguments replace the empty defaults the
        /// parameterless constructor created.
        /// </summary>
        public MessageInfo(Hashtable messages, ArrayList order) : this()
        {
            this.Messages = messages;
            this.Order = order;
        }
    }
}
