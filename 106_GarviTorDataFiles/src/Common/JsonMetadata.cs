using GarviTor.Connect.Common;
using System;

namespace GarviTor.DataFiles.Common
{
    /// <summary>
    /// This class is a string container for data that is stored in the JSON file spec as metadata.
    /// Although undocumented, the mapping spec allows for there to be a metadata section in certain
    /// file creations so that file creators can keep track of what they like. The file format and 
    /// version are mandatory in the document that currently describes it. It may be more likely that
    /// the description will be specified, and perhaps another tag added to specify a more specific 
    /// name.
    /// This class is used by users of the ReferenceControlModel library to fill in the Metadata slot 
    /// for the files they create.
    /// </summary>
    [Obsolete("This class in this namespace is obsolete. Please use the JsonMetadata class in the GarviTor.Connect.Common namespace.")]
    public class JsonMetadata : Connect.Common.JsonMetadata
    {
        /// <summary>
        /// Only forwards to the base constructor; it exists so older code using this namespace
        /// keeps compiling.
        /// </summary>
        public JsonMetadata(string format, string version, string name, string description) : base (format, version, name, description)
        {
        }
    }
}
