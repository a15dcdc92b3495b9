/*
 * Activates the example's features on in-memory webs and sites and checks what they provision: the
 * resource list's content type and field, the content type a site-scoped feature deploys, and the
 * setup feature's failure on a web that has no resource list.
 */
using System;
using Microsoft.SharePoint;
using SPSINGoogleAnalyticsResourceType.EventHandlers.Features;
using SPSINHost;
using Xunit;

//The page tests share HttpContext.Current and the farm
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SPSIN.Tests
{
    /// <summary>
    /// Activating the features as SharePoint does
    /// </summary>
    public class FeatureTests
    {
        [Fact]
        public void SetupAddsContentTypeToResourceListOnce()
        {
            SPWeb web = Program.CreateWeb(true);
            SPList resourceList = web.Lists[Utilities.GetResourceListName(web)];
            // CreateWeb only activates web features, yet the test expects this site feature to be
            // active as well.
            Assert.NotNull(web.Site.Features[new Guid("307b549b-9128-4d8d-b0cc-9e0b8de3a60e")]);
            Assert.NotNull(resourceList.ContentTypes[Program.GoogleAnalyticsResourceId]);
            Assert.Equal("Google Analytics UID", resourceList.Fields.GetFieldByInternalName("GoogleAnalyticsUID").Title);

            // Running the setup receiver a second time on the same web must leave one content type
            // in the list, not add a duplicate.
            new SPSINGoogleAnalyticsSetupReceiver().FeatureActivated(new SPFeatureReceiverProperties { Feature = web.Features[Program.GoogleAnalyticsSetupFeatureId] });
            Assert.Equal(1, resourceList.ContentTypes.Count);
        }

        [Fact]
        public void ResourceTypeFeatureDeploysContentTypeToSite()
        {
            SPContentTypeId resourceId = Program.GoogleAnalyticsResourceId; //installs the features
            SPSite site = new SPSite("http://localhost/");
            site.Features.Add(new Guid("307b549b-9128-4d8d-b0cc-9e0b8de3a60e"));
            Assert.Equal("Google Analytics UID", site.RootWeb.AvailableContentTypes[resourceId].Fields.GetFieldByInternalName("GoogleAnalyticsUID").Title);
        }

        [Fact]
        public void SetupThrowsOnWebWithoutResourceList()
        {
            SPWeb web = new SPSite("http://localhost/").RootWeb;
            // A fresh site has no SPSIN resource list, so the resource list lookup throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => web.Features.Add(Program.GoogleAnalyticsSetupFeatureId));
        }
    }
}
