/*
 * Marker attribute for properties; it holds no data and is inherited.
 */
using System;

namespace TalbeRia.Core.Diagrams.Properties
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class ExposedPropertyAttribute : Attribute
    {
    }
}
