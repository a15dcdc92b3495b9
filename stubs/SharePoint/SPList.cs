// Stand-in for SharePoint's lists, list items and fields: in memory, not SharePoint.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The lists of a web.
    /// </summary>
    public class SPListCollection : List<SPList>
    {
        /// <summary>
        /// Gets a list by its title; throws when there is none.
        /// </summary>
        public SPList this[string title]
        {
            get
            {
                SPList list = Find(l => l.Title == title);
                if (list == null)
                {
                    throw new ArgumentException("List '" + title + "' does not exist.");
                }
                return list;
            }
        }

        /// <summary>
        /// Creates a list at a web-relative URL.
        /// </summary>
        public SPList Add(string title, string url)
        {
            SPList list = new SPList(title, url);
            Add(list);
            return list;
        }
    }

    /// <summary>
    /// A list with its fields, content types and items.
    /// </summary>
    public class SPList
    {
        internal SPList(string title, string url)
        {
            Title = title;
            Url = url;
            Fields = new SPFieldCollection();
            ContentTypes = new SPContentTypeCollection(Fields);
            Items = new SPListItemCollection(this);
        }

        public string Title { get; private set; }

        internal string Url { get; private set; }

        public SPFieldCollection Fields { get; private set; }

        public SPContentTypeCollection ContentTypes { get; private set; }

        public SPListItemCollection Items { get; private set; }
    }

    /// <summary>
    /// The items of a list.
    /// </summary>
    public class SPListItemCollection : List<SPListItem>
    {
        readonly SPList list;

        internal SPListItemCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>
        /// Adds an empty item to the list.
        /// </summary>
        public SPListItem Add()
        {
            SPListItem item = new SPListItem(list);
            Add(item);
            return item;
        }
    }

    /// <summary>
    /// An item of a list, its values kept by the fields' internal names.
    /// </summary>
    public class SPListItem
    {
        readonly SPList list;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SPListItem(SPList list)
        {
            this.list = list;
            UniqueId = Guid.NewGuid();
        }

        public Guid UniqueId { get; private set; }

        public SPContentType ContentType { get; set; }

        /// <summary>
        /// Gets or sets a value by the field's title or internal name; throws when the list has no such field.
        /// </summary>
        public object this[string fieldName]
        {
            get
            {
                object value;
                values.TryGetValue(list.Fields.GetField(fieldName).InternalName, out value);
                return value;
            }
            set { values[list.Fields.GetField(fieldName).InternalName] = value; }
        }
    }

    /// <summary>
    /// A column of a web or list.
    /// </summary>
    public class SPField
    {
        public SPField(string internalName, string title)
        {
            InternalName = internalName;
            Title = title;
        }

        public string InternalName { get; private set; }

        public string Title { get; private set; }
    }

    /// <summary>
    /// The fields of a web or list.
    /// </summary>
    public class SPFieldCollection : List<SPField>
    {
        /// <summary>
        /// Gets a field by its internal name; throws when there is none.
        /// </summary>
        public SPField GetFieldByInternalName(string strName)
        {
            return GetField(strName, f => f.InternalName == strName);
        }

        /// <summary>
        /// Gets a field by its title or internal name; throws when there is none.
        /// </summary>
        public SPField GetField(string strName)
        {
            return GetField(strName, f => f.Title == strName || f.InternalName == strName);
        }

        SPField GetField(string strName, Predicate<SPField> match)
        {
            SPField field = Find(match);
            if (field == null)
            {
                throw new ArgumentException("Field '" + strName + "' does not exist.");
            }
            return field;
        }
    }
}
