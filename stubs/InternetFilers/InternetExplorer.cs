// Stand-in for the browser automation helper of the agency upload clients, which only steers a
// browser on the agency's site: no page is loaded here, so there is no view state and the document
// has no elements.
using System.Collections;

namespace Syvetix.InternetFilers
{
    /// <summary>
    /// A browser with no page loaded.
    /// </summary>
    public class InternetExplorer
    {
        private readonly HtmlDocument document = new HtmlDocument();

        /// <summary>
        /// The page's __VIEWSTATE value; null, since no page is loaded.
        /// </summary>
        public string GetViewState(bool refresh)
        {
            return null;
        }

        /// <summary>
        /// The loaded document, read as Document.body.all.
        /// </summary>
        public HtmlDocument Document
        {
            get { return this.document; }
        }

        /// <summary>
        /// An empty HTML document.
        /// </summary>
        public class HtmlDocument
        {
            private readonly HtmlBody theBody = new HtmlBody();

            public HtmlBody body
            {
                get { return this.theBody; }
            }
        }

        /// <summary>
        /// A document body with no elements.
        /// </summary>
        public class HtmlBody
        {
            private readonly ArrayList elements = new ArrayList();

            public ICollection all
            {
                get { return this.elements; }
            }
        }
    }
}
