using System;
using Microsoft.SharePoint;
using SPSIN;
using Microsoft.SharePoint.WebControls;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Text.RegularExpressions;
using System.Text;

namespace SPSIN.Handlers
{
    /// <summary>
    /// Script resource handler which inserts the Google Analytics tracking script into a SharePoint page with a UID from the Google Analytics Resource
    /// </summary>
    public class GoogleAnalyticsResourceHandler : ScriptResourceHandler
    {
        /// <summary>
        /// Gets the scripts relevant to this resource handler
        /// </summary>
        /// <param name="context">The SPSIN context retrieved from this resource</param>
        /// <returns></returns>
        public override string GetResourceString(SPSINContext context)
        {
            //Google Analytics script retrieved from http://google.com/analytics

            //Get the resource item
            SPListItem resourceItem = context.Item;
            // Stays false unless the UID passes the format check, so every other path ends by
            // returning an empty string.
            bool validUID = false;

            //Check for GoogleAnalyticsUID field
            string UIDFieldName = GetUIDFieldName(context.Context.Web);
            // Starts empty so that a null field value and an empty one both take the missing-UID
            // branch below.
            string UID = "";
            string errorString = "";

            // The field is looked up by its display title, as returned by GetUIDFieldName, rather
            // than by its internal name.
            if (resourceItem[UIDFieldName] != null)
            {
                UID = resourceItem[UIDFieldName].ToString();
            }

            if (string.IsNullOrEmpty(UID) == true)
            {
                //The UID is null, find out whether we're in display, new or edit mode
                SPControlMode resourceFormMode = context.Context.FormContext.FormMode;

                // Only New and Edit count as a form here, so Display and Invalid pages get the banner
                // in the else branch below.
                if (resourceFormMode == SPControlMode.New || resourceFormMode == SPControlMode.Edit)
                {
                    //The user is in new or edit mode

                    //Check to see whether the resource is the same as the item context
                    if (context.Context.Item != null)
                    {
                        // This cast throws if the page's current item is not an SPListItem.
                        SPListItem contextItem = (SPListItem)context.Context.Item;

                        // The items are compared by UniqueId, so the same list item counts as the
                        // same resource even when loaded as two separate objects.
                        if (contextItem.UniqueId == context.Item.UniqueId)
                        {
                            //The resource is the context item, which means that this handler is processing the resource form

                            string message = "";
                            //Notify the user of the correct info to be entered into the GoogleAnalyticsUID field
                            if (resourceFormMode == SPControlMode.New)
                            {
                                // In New mode the notice tells the admin to edit the item, so the
                                // UID can still be added after creation.
                                message = "Site administrator warning: This resource requires a Google Analytics UID to work correctly. Click Edit Item to add one";
                            }
                            else if (resourceFormMode == SPControlMode.Edit)
                            {
                                message = "Site administrator warning: Add a Google Analytics UID to this resource to configure it";
                            }

                            // Orange notice shown only to site admins; no script is emitted on
                            // this path.
                            NotifyUser(context, message);
                        }
                        else
                        {
                            //The resource is not the context item, which means that it is being displayed on a different page

                            //Notify the user to configure the resource
                            errorString = string.Format("Site administrator warning: You have not configured a Google Analytics resource in SP SIN. You need to enter a UID for the resources. Please <a style=\"color: white; text-decoration: underline;\" href=\"{0}\">configure the resource</a>.", SPSIN.Utilities.GetResourceListAbsoluteURL(context.Context.Web));
                            // The message holds raw HTML, a link to the resource list, so it is
                            // rendered unencoded by HandleError.
                            HandleError(context, errorString);
                        }
                    }
                }
                else
                {
                    //The user is not in new or edit mode, so the resource must not have been configured correctly by a site administrator.

                    //Notify the user to configure the resource
                    errorString = string.Format("Site administrator warning: You have not configured a Google Analytics resource in SP SIN. You need to enter a UID for the resources. Please <a style=\"color: white; text-decoration: underline;\" href=\"{0}\">configure the resource</a>.", SPSIN.Utilities.GetResourceListAbsoluteURL(context.Context.Web));
                    HandleError(context, errorString);
                }
            }
            else
            {
                //
                //Begin Regex Format checker
                //

                string regExString = "^UA" + Regex.Escape("-") + "[0-9]+" + Regex.Escape("-") + "[0-9]+$";//accept formats of the UID of the form UA-000000-0 where 0s represent integers

                // The pattern is anchored at both ends, so "UA-123-4" matches but " UA-123-4" or
                // "UA-123-4x" does not.
                Regex regEx = new Regex(regExString);

                // A successful match of an anchored pattern always has a length greater than zero,
                // so this works as a match/no-match test.
                if (regEx.Match(UID).Length > 0)
                {
                    //The UID is correctly formatted, so assign validUID
                    validUID = true;
                }
                else
                {
                    //The UID is not correctly formatted

                    //Find out whether we're in display, new or edit mode
                    SPControlMode resourceFormMode = context.Context.FormContext.FormMode;

                    if (resourceFormMode == SPControlMode.New || resourceFormMode == SPControlMode.Edit)
                    {
                        //The user is in new or edit mode

                        //Check to see whether the resource is the same as the item context
                        if (context.Context.Item != null)
                        {
                            SPListItem contextItem = (SPListItem)context.Context.Item;

                            if (contextItem.UniqueId == context.Item.UniqueId)
                            {
                                //The resource is the context item, which means that this handler is processing the resource form

                                string message = "";

                                //Notify the user of the correct info to be entered into the GoogleAnalyticsUID field
                                if (resourceFormMode == SPControlMode.New)
                                {
                                    // The UID is HTML-encoded here because the message is added to
                                    // the page as a literal control.
                                    message = string.Format("Site administrator warning: This resource has a Google Analytics UID ({0}) but it is not in the correct format (UA-XXXXX-XX where X is a number). Click Edit Item to correct", HttpUtility.HtmlEncode(UID));
                                }
                                else if (resourceFormMode == SPControlMode.Edit)
                                {
                                    // Unlike the New-mode message, this one does not repeat the
                                    // rejected value.
                                    message = "Please enter a Google Analytics UID in the format UA-XXXXX-X to complete configuring this resource.";
                                }

                                NotifyUser(context, message);
                            }
                            else
                            {
                                //The resource is not the context item, which means that it is being displayed on a different page

                                //Notify the user to configure the resource
                                errorString = string.Format("Site administrator warning: The UID you have entered for the Google Analytics resource in SP SIN is incorrectly formatted. The correct format is UA-XXXXXXX-XX where X represents a number. You have set it to be {1}. Please <a style=\"color: white; text-decoration: underline;\" href=\"{0}\">configure the resource</a>.", SPSIN.Utilities.GetResourceListAbsoluteURL(context.Context.Web), HttpUtility.HtmlEncode(UID));
                                // Format placeholder {0} is the list URL and {1} is the encoded
                                // UID, in the reverse of their order in the text.
                                HandleError(context, errorString);
                            }
                        }
                    }
                    else
                    {
                        //Notify the user to configure the resource
                        errorString = string.Format("Site administrator warning: The UID you have entered for the Google Analytics resource in SP SIN is incorrectly formatted. The correct format is UA-XXXXXXX-XX where X represents a number. You have set it to be {1}. Please <a style=\"color: white; text-decoration: underline;\" href=\"{0}\">configure the resource</a>.", SPSIN.Utilities.GetResourceListAbsoluteURL(context.Context.Web), HttpUtility.HtmlEncode(UID));
                        HandleError(context, errorString);
                    }
                }

                //
                //End Regex Format checker
                //

                if (validUID == true)
                {
                    //All checks have been made, and we know that UID is correctly formatted

                    //Format the resource text on the page with the UID value
                    StringBuilder sbResourceText = new StringBuilder();
                    // Braces in the JavaScript are doubled so that string.Format leaves them
                    // alone; only {0} is replaced. The UID is inserted inside a quoted JS string,
                    // which is only reached once it matches the digits-and-dashes pattern.
                    sbResourceText.Append(string.Format(@"
<script type=""text/javascript"">
var _gaq = _gaq || [];
_gaq.push(['_setAccount', '{0}']);
_gaq.push(['_trackPageview']);
(function() {{
    var ga = document.createElement('script');
    ga.type = 'text/javascript';
    ga.async = true;
    ga.src = ('https:' == document.location.protocol ? 'https://ssl' : 'http://www') + '.google-analytics.com/ga.js';
    var s = document.getElementsByTagName('script')[0]; 
    s.parentNode.insertBefore(ga, s);   }})();  
</script>
", UID));

                    // Returned only for a valid UID; a failed check falls through to an empty
                    // string.
                    return sbResourceText.ToString();
                }
                else
                {
                    return "";
                }
            }

            // Reached only when the UID was missing; the other branches return earlier.
            return "";

        }

        /// <summary>
        /// Sets a notification message above the body of the HTML
        /// </summary>
        /// <param name="context">the SPSINContext for the page</param>
        /// <param name="message">the messsage string to be added to the notification panel</param>
        private void NotifyUser(SPSINContext context, string message)
        {
            // Any failure inside, including a missing form or placeholder, is turned into an
            // SPException carrying the message.
            try
            {
                //If the web's current user is the site admin, show an error message on the page
                if (context.Context.Web.CurrentUser != null && context.Context.Web.CurrentUser.IsSiteAdmin)
                {
                    //First find the controls we'd like to place the error message in
                    Page parentPage = context.HttpContext.Handler as Page;

                    // Outside a Page handler nothing is shown and no exception is thrown.
                    if (parentPage != null)
                    {
                        //Next find and load the content placeholder into which we'll place the error message
                        HtmlForm existingForm = FindFormControl(parentPage);
                        // FindControl returns null if the master page has no PlaceHolderMain, and
                        // the AddAt call then throws, leading to the SPException below.
                        ContentPlaceHolder content = (ContentPlaceHolder)existingForm.FindControl("PlaceHolderMain");

                        //Create the error message panel
                        Panel messagePanel = new Panel();

                        // Orange marks an informational prompt on the resource's own form;
                        // HandleError uses red for problems seen on other pages.
                        messagePanel.BackColor = System.Drawing.Color.Orange;
                        messagePanel.BorderStyle = BorderStyle.Solid;
                        messagePanel.BorderWidth = Unit.Pixel(2);
                        messagePanel.BorderColor = System.Drawing.Color.Black;
                        messagePanel.ForeColor = System.Drawing.Color.Black;
                        // The padding is appended to any existing style value instead of replacing
                        // it.
                        messagePanel.Attributes["style"] += "padding: 5px;";
                        messagePanel.Controls.Add(new LiteralControl(message));

                        //Insert the error message into the content placeholder on the page
                        content.Controls.AddAt(0, messagePanel);
                    }
                }
            }
            catch
            {
                //During design time in particular, but convenient all the time, we throw back an error
                throw new SPException(message);
            }
        }

        /// <summary>
        /// Handles errors if they occur when setting up the resource text
        /// </summary>
        /// <param name="context">the SPSINContext for the page</param>
        /// <param name="error">the error string to be displayed</param>
        private static void HandleError(SPSINContext context, String error)
        {
            // Same flow as NotifyUser, but for warnings on pages other than the resource form;
            // every failure becomes an SPException carrying the error text.
            try
            {
                //If the web's current user is the site admin, show an error message on the page
                if (context.Context.Web.CurrentUser != null && context.Context.Web.CurrentUser.IsSiteAdmin)
                {
                    //First find the controls we'd like to place the error message in
                    Page parentPage = context.HttpContext.Handler as Page;

                    if (parentPage != null)
                    {
                        //Next find and load the content placeholder into which we'll place the error message
                        HtmlForm existingForm = FindFormControl(parentPage);
                        // A null form or a missing placeholder causes a throw here, which the
                        // catch below turns into an SPException.
                        ContentPlaceHolder content = (ContentPlaceHolder)existingForm.FindControl("PlaceHolderMain");

                        //Create the error message panel
                        Panel messagePanel = new Panel();

                        // Red background with white text, which matches the white link style in
                        // the error strings.
                        messagePanel.BackColor = System.Drawing.Color.Red;
                        messagePanel.BorderStyle = BorderStyle.Solid;
                        messagePanel.BorderWidth = Unit.Pixel(2);
                        messagePanel.BorderColor = System.Drawing.Color.Black;
                        messagePanel.ForeColor = System.Drawing.Color.White;
                        messagePanel.Attributes["style"] += "padding: 5px;";
                        messagePanel.Controls.Add(new LiteralControl(error));

                        //Insert the error message into the content placeholder on the page
                        content.Controls.AddAt(0, messagePanel);
                    }
                }
            }
            catch
            {
                //During design time in particular, but convenient all the time, we throw back an error
                throw new SPException(error);
            }
        }

        /// <summary>
        /// Gets the title of the GoogleAnalyticsUID column from the host web
        /// </summary>
        /// <param name="web">the main SPWeb containing the resource list</param>
        /// <returns>The title of the field</returns>
        private string GetUIDFieldName(SPWeb web)
        {
            // Throws if the resource list is missing from this web or the GoogleAnalyticsUID field
            // is missing from it.
            SPList resourceList = web.Lists[SPSIN.Utilities.GetResourceListName(web)];
            return resourceList.Fields.GetFieldByInternalName("GoogleAnalyticsUID").Title;
        }

        /// <summary>
        /// Recursively searches the control tree for the page's form
        /// </summary>
        /// <param name="startControl">the control to start searching from</param>
        /// <returns>The first HtmlForm found, or null</returns>
        private static HtmlForm FindFormControl(Control startControl)
        {
            // Depth-first search: the first HtmlForm in control order wins, and later siblings are
            // skipped once one is found.
            HtmlForm form = null;

            foreach (Control control in startControl.Controls)
            {
                if (form == null)
                {
                    // The exact type is compared, so a control derived from HtmlForm is not
                    // matched.
                    if (control.GetType() == typeof(HtmlForm))
                    {
                        form = (HtmlForm)control;
                    }
                    else
                    {
                        form = FindFormControl(control);
                    }
                }
            }

            // Null when the tree holds no HtmlForm; callers then throw on FindControl and end up
            // in their catch.
            return form;
        }
    }
}
