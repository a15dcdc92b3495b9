using System.Web;
using Microsoft.SharePoint;

namespace SPSIN
{
    /// <summary>
    /// The resource being processed and the page it is processed for
    /// </summary>
    public class SPSINContext
    {
        public SPListItem Item { get; set; }

        public SPContext Context { get; set; }

        public HttpContext HttpContext { get; set; }
    }
}
