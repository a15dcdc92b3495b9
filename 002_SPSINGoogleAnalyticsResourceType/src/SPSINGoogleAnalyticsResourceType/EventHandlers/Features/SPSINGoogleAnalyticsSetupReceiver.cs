/*
 * Runs when a web-scoped feature is activated: it makes sure a site-collection feature is active,
 * then attaches a content type to the web's resource list unless the list already has it or a
 * child of it. The steps run in that order, and the content type is read from the web's available
 * content types, so it must be available there by the time of the lookup. The other overrides only
 * call the base.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SPSIN;

namespace SPSINGoogleAnalyticsResourceType.EventHandlers.Features
{
    /// <summary>
    /// This class handles events raised during feature activation, deactivation, installation, uninstallation, and upgrade.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>

    [Guid("3376d8d3-c9b0-42a4-ad2a-6c1e5a37b3ae")]
    public class SPSINGoogleAnalyticsSetupReceiver : SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // The feature must be web-scoped, because any other parent makes this cast throw.
            SPWeb web = (SPWeb)properties.Feature.Parent;

            //Activate the GoogleAnalyticsResourceType feature
            if (web.Site.Features[new Guid("307b549b-9128-4d8d-b0cc-9e0b8de3a60e")] == null)
            {
                // Adding only when the feature is absent means that activating again does not
                // repeat the site-level activation.
                web.Site.Features.Add(new Guid("307b549b-9128-4d8d-b0cc-9e0b8de3a60e"));
            }

            //Add the Google Analytics Resource content type to the site

            SPList resourceList = web.Lists[Utilities.GetResourceListName(web)];

            SPContentTypeId ctGoogleAnalyticsResourceId = new SPContentTypeId(ctID);
            SPContentTypeId bestCtMatch = resourceList.ContentTypes.BestMatch(ctGoogleAnalyticsResourceId);

            // IsChildOf is true for the same id or a descendant, so a list that already holds this
            // type or a child of it is left unchanged.
            if (bestCtMatch.IsChildOf(ctGoogleAnalyticsResourceId) == false)
            {
                SPContentType googleAnalyticsResourceCt = web.AvailableContentTypes[ctGoogleAnalyticsResourceId];
                resourceList.ContentTypes.Add(googleAnalyticsResourceCt);
            }

        }


        /// <summary>
        /// Deactivation leaves the site feature and the list content type in place.
        /// </summary>
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            base.FeatureDeactivating(properties);
        }


        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
            base.FeatureInstalled(properties);
        }


        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
            base.FeatureUninstalling(properties);
        }

        public override void FeatureUpgrading(SPFeatureReceiverProperties properties, string upgradeActionName, IDictionary<string, string> parameters)
        {
            base.FeatureUpgrading(properties, upgradeActionName, parameters);
        }


        /// <summary>
        /// A field initializer runs at construction, so ctID is set before FeatureActivated reads
        /// it even though it is declared last.
        /// </summary>
        readonly string ctID = "0x01005288A3160BABA04DAA0B8A015A3D49010104";
    }
}
