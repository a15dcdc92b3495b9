// Stand-in for SharePoint's sites, webs, users and page context: in memory, not SharePoint.
using System;
using System.Web;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A site collection with its root web and site-scoped features.
    /// </summary>
    public class SPSite
    {
        public SPSite(string requestUrl)
        {
            Features = new SPFeatureCollection(this);
            RootWeb = new SPWeb(this, requestUrl);
        }

        public SPWeb RootWeb { get; private set; }

        public SPFeatureCollection Features { get; private set; }
    }

    /// <summary>
    /// A web with its lists, site columns, content types, features and current user.
    /// </summary>
    public class SPWeb
    {
        internal SPWeb(SPSite site, string url)
        {
            Site = site;
            Url = url.TrimEnd('/');
            ServerRelativeUrl = new Uri(url).AbsolutePath;
            Lists = new SPListCollection();
            Fields = new SPFieldCollection();
            ContentTypes = new SPContentTypeCollection(Fields);
            Features = new SPFeatureCollection(this);
        }

        public SPSite Site { get; private set; }

        public string Url { get; private set; }

        public string ServerRelativeUrl { get; private set; }

        public SPListCollection Lists { get; private set; }

        public SPFieldCollection Fields { get; private set; }

        public SPContentTypeCollection ContentTypes { get; private set; }

        /// <summary>
        /// The content types of this web and of the webs above it, which here is the root web.
        /// </summary>
        public SPContentTypeCollection AvailableContentTypes
        {
            get { return Site.RootWeb.ContentTypes; }
        }

        public SPFeatureCollection Features { get; private set; }

        public SPUser CurrentUser { get; set; }

        /// <summary>
        /// Gets the list at a server-relative URL; throws when there is none.
        /// </summary>
        public SPList GetList(string strUrl)
        {
            SPList list = Lists.Find(l => (ServerRelativeUrl.TrimEnd('/') + "/" + l.Url).Equals(strUrl, StringComparison.OrdinalIgnoreCase));
            if (list == null)
            {
                throw new ArgumentException("There is no list at " + strUrl);
            }
            return list;
        }
    }

    /// <summary>
    /// A user of a web.
    /// </summary>
    public class SPUser
    {
        public bool IsSiteAdmin { get; set; }
    }

    /// <summary>
    /// The SharePoint context of a request, kept in the request's HttpContext items.
    /// </summary>
    public class SPContext
    {
        public SPContext(SPWeb web, object item, SPControlMode formMode)
        {
            Web = web;
            Item = item;
            FormContext = new SPFormContext { FormMode = formMode };
        }

        public static SPContext Current
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[typeof(SPContext)] as SPContext; }
        }

        public SPWeb Web { get; private set; }

        public object Item { get; private set; }

        public SPFormContext FormContext { get; private set; }
    }

    /// <summary>
    /// The form of the current page.
    /// </summary>
    public class SPFormContext
    {
        public SPControlMode FormMode { get; set; }
    }

    /// <summary>
    /// An error raised by SharePoint.
    /// </summary>
    public class SPException : Exception
    {
        public SPException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// The mode of a page's form.
    /// </summary>
    public enum SPControlMode
    {
        Invalid,
        Display,
        Edit,
        New
    }
}
