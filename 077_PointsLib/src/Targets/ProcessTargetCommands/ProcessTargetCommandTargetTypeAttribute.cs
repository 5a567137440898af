/*
 * Attribute that carries a target type name, such as "Square" or "General" used by the commands
 * here. The constructor sets the name and TypeName reads or replaces it.
 */
using System;

namespace PointsLib.Targets.ProcessTargetCommands
{
    public class ProcessTargetCommandTargetTypeAttribute : Attribute
    {
        private string _type;

        public string TypeName
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public ProcessTargetCommandTargetTypeAttribute(string type)
        {
            _type = type;
        }

    }
}
