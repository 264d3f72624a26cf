/*
 * Class attribute, repeatable on one class, that stores a single attribute-name string given to
 * its constructor and exposes it through a read-only property.
 */
using System;

#pragma warning disable 1591

namespace BraviRa.ConfigurationWizard.Annotations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspRequiredAttributeAttribute : Attribute
    {
        public AspRequiredAttributeAttribute([NotNull] string attribute)
        {
            Attribute = attribute;
        }

        [NotNull]
        public string Attribute { get; private set; }
    }
}
