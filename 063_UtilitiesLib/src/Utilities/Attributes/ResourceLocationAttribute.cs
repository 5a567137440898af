/*
 * Attribute that stores a resource location string on its target, read back through
 * ResourceLocation; UserTypes uses it to name its resource set.
 */
using System;
using System.Reflection;

namespace Utilities.Attributes
{
    public class ResourceLocationAttribute : Attribute
    {
        string m_ResourceLocation;

        public string ResourceLocation
        {
            get { return this.m_ResourceLocation; }
        }

        public ResourceLocationAttribute(string resourceLocation)
        {
            this.m_ResourceLocation = resourceLocation;
        }
    }
}
