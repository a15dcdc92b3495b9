/*
 * Runs page requests through the host program and checks the HTML that SPSIN's control writes into
 * the head. Each test sets the UID, form mode, page item and user role through Render's arguments,
 * or calls CreateWeb, AddResource and RunPage itself. It then looks for the tracking script, the
 * notice colour and text, and the link to the resource list. The requests share
 * HttpContext.Current and the farm's feature definitions.
 */
using System;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using SPSINHost;
using Xunit;

namespace SPSIN.Tests
{
    /// <summary>
    /// One page request through SPSIN's control, as the example runs it
    /// </summary>
    public class PageTests
    {
        const string ListLink = "href=\"http://localhost/Lists/Resources\"";

        [Fact]
        public void WellFormedUidPutsTrackingScriptInHead()
        {
            string html = Program.Render("UA-12345-1");
            // The head is the page's first control and SPSIN's control is the head's first child,
            // so the script must open the output and come before the title.
            Assert.Matches(@"^<head>\s*<script[^<]*_gaq.push\(\['_setAccount', 'UA-12345-1'\]\);[^<]*</script>\s*<title>", html);
            Assert.DoesNotContain("warning", html);
        }

        [Theory]
        [InlineData("", "You have not configured a Google Analytics resource")]
        [InlineData("UA-1<b>", "You have set it to be UA-1&lt;b&gt;.")]
        public void BadUidGivesAdministratorRedNotice(string uid, string message)
        {
            // With one argument the request is a Display form on a Pages item, made by an
            // administrator.
            string html = Program.Render(uid);
            Assert.Contains("background-color:Red", html);
            Assert.Contains(message, html);
            Assert.Contains(ListLink, html);
            // A bad UID gives the notice in place of the tracking script.
            Assert.DoesNotContain("<script", html);
        }

        [Theory]
        [InlineData("", "New", "requires a Google Analytics UID to work correctly. Click Edit Item to add one")]
        [InlineData("", "Edit", "Add a Google Analytics UID to this resource to configure it")]
        [InlineData("UA-1<b>", "New", "has a Google Analytics UID (UA-1&lt;b&gt;) but it is not in the correct format")]
        [InlineData("UA-1", "Edit", "Please enter a Google Analytics UID in the format UA-XXXXX-X")]
        public void ResourceFormGivesOrangeNotice(string uid, string formMode, string message)
        {
            // Here the page's item is the resource itself; on that form the notice is orange and
            // has no link to the list.
            string html = Program.Render(uid, formMode, "resource");
            Assert.Contains("background-color:Orange", html);
            Assert.Contains(message, html);
            Assert.DoesNotContain(ListLink, html);
        }

        [Fact]
        public void ReaderAndAnonymousVisitorSeeNoNotice()
        {
            Assert.DoesNotContain("warning", Program.Render("", "Display", "other", "reader"));
            SPWeb web = Program.CreateWeb(false);
            // With no current user, the request is an anonymous visitor's.
            web.CurrentUser = null;
            Program.AddResource(web, "");
            Assert.DoesNotContain("warning", Program.RunPage(Program.CreatePage(), new SPContext(web, null, SPControlMode.Display)));
        }

        [Fact]
        public void PageWithoutFormThrowsNotice()
        {
            SPWeb web = Program.CreateWeb(true);
            Program.AddResource(web, "");
            System.Web.UI.Page page = Program.CreatePage();
            // Index 1 is the form, so the page is left with the head alone.
            page.Controls.RemoveAt(1);
            // Page processing can wrap the exception, hence the GetBaseException below.
            Exception e = Record.Exception(() => Program.RunPage(page, new SPContext(web, null, SPControlMode.Display)));
            Assert.StartsWith("Site administrator warning: You have not configured", Assert.IsType<SPException>(e.GetBaseException()).Message);
        }

        [Fact]
        public void CycleReceiverOutputIsWhatThePageGets()
        {
            string featureXml = Path.GetTempFileName();
            File.WriteAllText(featureXml, "<Feature xmlns='http://schemas.microsoft.com/sharepoint/' Id='6f1bd2f0-4bb1-4a53-8a1b-0f5d0ac9a5a1' Scope='Web'><Properties>"
                + "<Property Key='SINCycleReceiver' Value='SPSIN.Tests.UpperCaseReceiver, SPSIN.Tests'/></Properties></Feature>");
            SPWeb web = Program.CreateWeb(true);
            // The definition is read when it is installed, so the file can be deleted before
            // activation.
            Guid featureId = SPFarm.Local.FeatureDefinitions.Add(featureXml).Id;
            File.Delete(featureXml);
            // Features are kept in activation order, so this receiver comes after any cycle
            // receiver that CreateWeb's features bring.
            web.Features.Add(featureId);
            Program.AddResource(web, "UA-12345-1");
            string html = Program.RunPage(Program.CreatePage(), new SPContext(web, null, SPControlMode.Display));
            Assert.Contains("_GAQ.PUSH(['_SETACCOUNT', 'UA-12345-1']);", html);
        }
    }

    /// <summary>
    /// A cycle receiver that rewrites the output
    /// </summary>
    public class UpperCaseReceiver : SINCycleReceiver
    {
        public override string AfterProcessingComplete(SINCycleContext context, string Output)
        {
            // Invariant casing keeps the expected script text the same whatever the machine's
            // culture.
            return Output.ToUpperInvariant();
        }
    }
}
