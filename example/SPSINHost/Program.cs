using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using SPSIN;

namespace SPSINHost
{
    /// <summary>
    /// Plays SharePoint's part: a site with SPSIN and one Google Analytics resource, and one page request
    /// Usage: SPSINHost.exe uid [Display|New|Edit] [resource|other] [admin|reader]
    /// </summary>
    public static class Program
    {
        public static readonly Guid SPSINFeatureId = new Guid("f404dba4-eac4-4829-b3fd-9cbce7de0f21");
        public static readonly Guid SINCycleSampleFeatureId = new Guid("50ec3eeb-96d5-4624-a2d8-3446c2e691b0");
        public static readonly Guid GoogleAnalyticsSetupFeatureId = new Guid("9938d84b-96e7-4b7b-b2e4-a27a671062eb");
        public static readonly SPContentTypeId GoogleAnalyticsResourceId = new SPContentTypeId("0x01005288A3160BABA04DAA0B8A015A3D49010104");

        static Program()
        {
            //Under Mono a Page needs an application domain that looks like an ASP.NET application
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            foreach (string path in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Features"), "Feature.xml", SearchOption.AllDirectories))
            {
                SPFarm.Local.FeatureDefinitions.Add(path);
            }
        }

        public static int Main(string[] args)
        {
            try
            {
                Console.Write(Render(args));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetBaseException().Message);
                return 1;
            }
        }

        /// <summary>
        /// Sets up a web as the arguments ask and returns the HTML of one page request
        /// </summary>
        public static string Render(params string[] args)
        {
            SPControlMode formMode = args.Length > 1 ? (SPControlMode)Enum.Parse(typeof(SPControlMode), args[1]) : SPControlMode.Display;
            SPWeb web = CreateWeb(args.Length < 4 || args[3] == "admin");
            SPListItem resource = AddResource(web, args[0]);
            object pageItem = args.Length > 2 && args[2] == "resource" ? resource : web.Lists.Add("Pages", "Pages").Items.Add();
            return RunPage(CreatePage(), new SPContext(web, pageItem, formMode));
        }

        /// <summary>
        /// Makes a site with one web and activates SPSIN, the SINCycleSample and the Google Analytics setup features on it
        /// </summary>
        public static SPWeb CreateWeb(bool siteAdmin)
        {
            SPWeb web = new SPSite("http://localhost/").RootWeb;
            web.CurrentUser = new SPUser { IsSiteAdmin = siteAdmin };
            web.Features.Add(SPSINFeatureId);
            web.Features.Add(SINCycleSampleFeatureId);
            web.Features.Add(GoogleAnalyticsSetupFeatureId);
            return web;
        }

        public static SPListItem AddResource(SPWeb web, string uid)
        {
            SPList resourceList = web.Lists[Utilities.GetResourceListName(web)];
            SPListItem resource = resourceList.Items.Add();
            resource.ContentType = resourceList.ContentTypes[GoogleAnalyticsResourceId];
            resource["GoogleAnalyticsUID"] = uid;
            return resource;
        }

        /// <summary>
        /// A page as a master page makes it: SPSIN's control in the head, PlaceHolderMain in the form
        /// </summary>
        public static Page CreatePage()
        {
            Page page = new Page();
            HtmlHead head = new HtmlHead();
            head.Controls.Add(new SPSINControl());
            HtmlForm form = new HtmlForm();
            form.Controls.Add(new ContentPlaceHolder { ID = "PlaceHolderMain" });
            page.Controls.Add(head);
            page.Controls.Add(form);
            return page;
        }

        /// <summary>
        /// Runs one request of the page for the SharePoint context and returns its HTML
        /// </summary>
        public static string RunPage(Page page, SPContext spContext)
        {
            StringWriter html = new StringWriter();
            HttpContext context = new HttpContext(new HttpRequest("default.aspx", "http://localhost/default.aspx", ""), new HttpResponse(html));
            context.Items[typeof(SPContext)] = spContext;
            context.Handler = page;
            HttpContext.Current = context;
            ((IHttpHandler)page).ProcessRequest(context);
            context.Response.Flush();
            return html.ToString();
        }
    }
}
