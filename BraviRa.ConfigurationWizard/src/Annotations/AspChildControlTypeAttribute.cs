/*
 * Class attribute, allowed several times on one class, that holds a tag name string and a control
 * Type; both are set once by the constructor and are read-only after that.
 */
using System;

#pragma warning disable 1591

namespace BraviRa.ConfigurationWizard.Annotations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AspChildControlTypeAttribute : Attribute
    {
        public AspChildControlTypeAttribute([NotNull] string tagName, [NotNull] Type controlType)
        {
            TagName = tagName;
            ControlType = controlType;
        }

        [NotNull]
        public string TagName { get; private set; }

        [NotNull]
        public Type ControlType { get; private set; }
    }
}
