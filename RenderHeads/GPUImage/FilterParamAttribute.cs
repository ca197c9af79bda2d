/*
 * Empty attribute that marks properties, such as the YUY2 filter's settings.
 */
using System;

namespace RenderHeads.GPUImage
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
    public class FilterParamAttribute : System.Attribute
    {
    }
}
