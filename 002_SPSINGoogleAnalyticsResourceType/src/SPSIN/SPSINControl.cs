using System;
using System.Text;
using System.Web.UI;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace SPSIN
{
    /// <summary>
    /// Writes the markup of the web's resources where it stands, in the head of the master page
    /// </summary>
    public class SPSINControl : Control
    {
        //The content type XML document that names the resource type's handler class
        const string HandlerNamespace = "urn:spsin:handler";
        //The feature property that names a cycle receiver class
        const string CycleReceiverProperty = "SINCycleReceiver";

        string output = "";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SPContext context = SPContext.Current;
            SPWeb web = context.Web;

            StringBuilder sbOutput = new StringBuilder();
            foreach (SPListItem item in web.Lists[Utilities.GetResourceListName(web)].Items)
            {
                Type handlerType = Type.GetType(XElement.Parse(item.ContentType.XmlDocuments[HandlerNamespace]).Value, true);
                ScriptResourceHandler handler = (ScriptResourceHandler)Activator.CreateInstance(handlerType);
                sbOutput.Append(handler.GetResourceString(new SPSINContext { Item = item, Context = context, HttpContext = Context }));
            }
            output = sbOutput.ToString();

            SINCycleContext cycleContext = new SINCycleContext();
            foreach (SPFeature feature in web.Features)
            {
                string receiverClass;
                if (feature.Definition.Properties.TryGetValue(CycleReceiverProperty, out receiverClass))
                {
                    SINCycleReceiver receiver = (SINCycleReceiver)Activator.CreateInstance(Type.GetType(receiverClass, true));
                    output = receiver.AfterProcessingComplete(cycleContext, output);
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(output);
        }
    }
}
