// Stand-in for SharePoint's features and feature receivers: in memory, not SharePoint.
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// A feature active on a site or web.
    /// </summary>
    public class SPFeature
    {
        internal SPFeature(object parent, SPFeatureDefinition definition)
        {
            Parent = parent;
            Definition = definition;
        }

        /// <summary>
        /// The site or web the feature is active on.
        /// </summary>
        public object Parent { get; private set; }

        public SPFeatureDefinition Definition { get; private set; }
    }

    /// <summary>
    /// The features active on a site or web, in activation order.
    /// </summary>
    public class SPFeatureCollection : List<SPFeature>
    {
        readonly object parent;

        internal SPFeatureCollection(object parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Gets an active feature by its id, or null when it is not active.
        /// </summary>
        public SPFeature this[Guid featureId]
        {
            get { return Find(f => f.Definition.Id == featureId); }
        }

        /// <summary>
        /// Activates an installed feature: provisions its elements, records it, then calls its receiver.
        /// </summary>
        public SPFeature Add(Guid featureId)
        {
            if (this[featureId] != null)
            {
                throw new SPException("Feature '" + featureId + "' is already activated.");
            }
            SPFeature feature = new SPFeature(parent, SPFarm.Local.FeatureDefinitions[featureId]);
            feature.Definition.Provision(parent);
            Add(feature);
            if (feature.Definition.ReceiverClass != null)
            {
                SPFeatureReceiver receiver = (SPFeatureReceiver)Activator.CreateInstance(Type.GetType(feature.Definition.ReceiverClass + ", " + feature.Definition.ReceiverAssembly, true));
                receiver.FeatureActivated(new SPFeatureReceiverProperties { Feature = feature });
            }
            return feature;
        }
    }

    /// <summary>
    /// Base of the classes that handle a feature's events; each method does nothing.
    /// </summary>
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }

        public virtual void FeatureUpgrading(SPFeatureReceiverProperties properties, string upgradeActionName, IDictionary<string, string> parameters)
        {
        }
    }

    /// <summary>
    /// What a feature receiver is handed.
    /// </summary>
    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }
}
