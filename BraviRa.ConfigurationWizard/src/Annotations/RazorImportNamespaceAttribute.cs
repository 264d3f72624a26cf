/*
 * Assembly-level attribute that may appear several times and stores one namespace-name string,
 * fixed at construction and exposed read-only.
 */
using System;

#pragma warning disable 1591

namespace BraviRa.ConfigurationWizard.Annotations
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorImportNamespaceAttribute : Attribute
    {
        public RazorImportNamespaceAttribute([NotNull] string name)
        {
            Name = name;
        }

        [NotNull]
        public string Name { get; private set; }
    }
}
