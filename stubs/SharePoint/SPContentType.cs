// Stand-in for SharePoint's content types: in memory, not SharePoint.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A content type id, a hex string that begins with the id of its parent.
    /// </summary>
    public struct SPContentTypeId
    {
        readonly string id;

        public SPContentTypeId(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// True for the id itself and for the ids of its descendants.
        /// </summary>
        public bool IsChildOf(SPContentTypeId id)
        {
            return !string.IsNullOrEmpty(id.id) && ToString().StartsWith(id.id, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return id ?? "";
        }
    }

    /// <summary>
    /// A content type with its fields and its XML documents, kept by namespace URI.
    /// </summary>
    public class SPContentType
    {
        public SPContentType(SPContentTypeId id)
        {
            Id = id;
            Fields = new SPFieldCollection();
            XmlDocuments = new Dictionary<string, string>();
        }

        public SPContentTypeId Id { get; private set; }

        public SPFieldCollection Fields { get; private set; }

        public Dictionary<string, string> XmlDocuments { get; private set; }
    }

    /// <summary>
    /// The content types of a web or list.
    /// </summary>
    public class SPContentTypeCollection
    {
        readonly List<SPContentType> contentTypes = new List<SPContentType>();
        readonly SPFieldCollection fields;

        internal SPContentTypeCollection(SPFieldCollection fields)
        {
            this.fields = fields;
        }

        public int Count
        {
            get { return contentTypes.Count; }
        }

        /// <summary>
        /// Gets a content type by its id, or null.
        /// </summary>
        public SPContentType this[SPContentTypeId id]
        {
            get { return contentTypes.Find(c => c.Id.IsChildOf(id) && id.IsChildOf(c.Id)); }
        }

        /// <summary>
        /// Adds a content type and brings its fields into the web or list.
        /// </summary>
        public SPContentType Add(SPContentType contentType)
        {
            fields.AddRange(contentType.Fields.Except(fields));
            contentTypes.Add(contentType);
            return contentType;
        }

        /// <summary>
        /// The id of the content type that is or descends from the one asked for, else of its nearest ancestor here.
        /// </summary>
        public SPContentTypeId BestMatch(SPContentTypeId contentTypeId)
        {
            SPContentType match = contentTypes.Find(c => c.Id.IsChildOf(contentTypeId))
                ?? contentTypes.Where(c => contentTypeId.IsChildOf(c.Id)).OrderByDescending(c => c.Id.ToString().Length).FirstOrDefault();
            return match == null ? new SPContentTypeId() : match.Id;
        }
    }
}
