/*
 * Method attribute with no members, flagged Obsolete; its message names the ContractAnnotation
 * form to use instead.
 */
using System;

#pragma warning disable 1591

namespace BraviRa.ConfigurationWizard.Annotations
{
    [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TerminatesProgramAttribute : Attribute
    {
    }
}
