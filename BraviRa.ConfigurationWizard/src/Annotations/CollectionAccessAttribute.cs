/*
 * Attribute for constructors, methods and properties that stores one CollectionAccessType. That
 * enum is a flags type, so combined values such as Read with ModifyExistingContent are possible.
 */
using System;

#pragma warning disable 1591

namespace BraviRa.ConfigurationWizard.Annotations
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class CollectionAccessAttribute : Attribute
    {
        public CollectionAccessAttribute(CollectionAccessType collectionAccessType)
        {
            CollectionAccessType = collectionAccessType;
        }

        public CollectionAccessType CollectionAccessType { get; private set; }
    }
}
