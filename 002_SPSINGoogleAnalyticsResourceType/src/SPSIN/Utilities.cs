using Microsoft.SharePoint;

namespace SPSIN
{
    /// <summary>
    /// Finds the resource list of a web
    /// </summary>
    public static class Utilities
    {
        const string ResourceListUrl = "Lists/Resources";

        /// <summary>
        /// Gets the title of the web's resource list; throws when the web has none
        /// </summary>
        public static string GetResourceListName(SPWeb web)
        {
            return web.GetList(web.ServerRelativeUrl.TrimEnd('/') + "/" + ResourceListUrl).Title;
        }

        /// <summary>
        /// Gets the absolute URL of the web's resource list
        /// </summary>
        public static string GetResourceListAbsoluteURL(SPWeb web)
        {
            return web.Url + "/" + ResourceListUrl;
        }
    }
}
