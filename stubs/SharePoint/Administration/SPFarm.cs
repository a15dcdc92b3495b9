// Stand-in for SharePoint's farm and its installed feature definitions: read from Feature.xml files, not SharePoint.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    /// <summary>
    /// The farm of this process.
    /// </summary>
    public class SPFarm
    {
        /// <summary>
        /// Only Field, ContentType and ListInstance elements are handled here and every other
        /// element kind in a manifest is skipped, while SharePoint's feature framework also
        /// provisions kinds such as CustomAction and Module.
        /// </summary>
        public static readonly SPFarm Local = new SPFarm();

        public readonly SPFeatureDefinitionCollection FeatureDefinitions = new SPFeatureDefinitionCollection();
    }

    /// <summary>
    /// The feature definitions installed on the farm.
    /// </summary>
    public class SPFeatureDefinitionCollection
    {
        readonly Dictionary<Guid, SPFeatureDefinition> definitions = new Dictionary<Guid, SPFeatureDefinition>();

        public SPFeatureDefinition this[Guid featureId]
        {
            get { return definitions[featureId]; }
        }

        /// <summary>
        /// Installs the feature that a Feature.xml file defines.
        /// </summary>
        public SPFeatureDefinition Add(string featureXmlPath)
        {
            SPFeatureDefinition definition = new SPFeatureDefinition(featureXmlPath);
            definitions[definition.Id] = definition;
            return definition;
        }
    }

    /// <summary>
    /// A feature as its Feature.xml and element manifests define it.
    /// </summary>
    public class SPFeatureDefinition
    {
        static readonly XNamespace sp = "http://schemas.microsoft.com/sharepoint/";
        readonly List<XElement> elements = new List<XElement>();

        internal SPFeatureDefinition(string featureXmlPath)
        {
            XElement feature = XElement.Load(featureXmlPath);
            Id = new Guid((string)feature.Attribute("Id"));
            ReceiverAssembly = (string)feature.Attribute("ReceiverAssembly");
            ReceiverClass = (string)feature.Attribute("ReceiverClass");
            Properties = feature.Descendants(sp + "Property").ToDictionary(p => (string)p.Attribute("Key"), p => (string)p.Attribute("Value"));
            foreach (XElement manifest in feature.Descendants(sp + "ElementManifest"))
            {
                elements.AddRange(XElement.Load(Path.Combine(Path.GetDirectoryName(featureXmlPath), (string)manifest.Attribute("Location"))).Elements());
            }
        }

        public Guid Id { get; private set; }

        public string ReceiverAssembly { get; private set; }

        public string ReceiverClass { get; private set; }

        public Dictionary<string, string> Properties { get; private set; }

        /// <summary>
        /// Creates the fields and content types in the site's root web and the lists in the web.
        /// </summary>
        internal void Provision(object parent)
        {
            SPWeb web = parent as SPWeb ?? ((SPSite)parent).RootWeb;
            SPWeb rootWeb = web.Site.RootWeb;
            foreach (XElement element in elements)
            {
                if (element.Name == sp + "Field")
                {
                    rootWeb.Fields.Add(new SPField((string)element.Attribute("Name"), (string)element.Attribute("DisplayName")));
                }
                else if (element.Name == sp + "ContentType")
                {
                    SPContentType contentType = new SPContentType(new SPContentTypeId((string)element.Attribute("ID")));
                    foreach (XElement fieldRef in element.Descendants(sp + "FieldRef"))
                    {
                        contentType.Fields.Add(rootWeb.Fields.GetFieldByInternalName((string)fieldRef.Attribute("Name")));
                    }
                    foreach (XElement document in element.Descendants(sp + "XmlDocument"))
                    {
                        contentType.XmlDocuments[(string)document.Attribute("NamespaceURI")] = document.Elements().First().ToString();
                    }
                    rootWeb.ContentTypes.Add(contentType);
                }
                else if (element.Name == sp + "ListInstance")
                {
                    web.Lists.Add((string)element.Attribute("Title"), (string)element.Attribute("Url"));
                }
            }
        }
    }
}
