/*
 * Tags a class with one or more view types, each with an optional Context object; the attribute
 * may repeat on a class and is not inherited by subclasses.
 */
using System;

namespace GarroDex.Presentation.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class ViewAttribute : Attribute
    {
        public ViewAttribute(Type viewType)
        {
            ViewType = viewType;
        }

        public object Context
        {
            get;
            set;
        }

        public Type ViewType
        {
            get;
            private set;
        }
    }
}
