/*
 * A custom attribute that holds a tag string and a message string, both set by its constructor and
 * changeable through properties; it declares no AttributeUsage, so the default targets apply.
 */
using System;

namespace PointsLib
{
    public class ApplicationDevelopmentAttribute : Attribute
    {
        private string _tag;
        private string _message;

        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public ApplicationDevelopmentAttribute(string tag, string message)
        {
            _tag = tag;
            _message = message;
        }
    }
}
