namespace UserInterfaceLibrary.Properties
{
    /// <summary>
    ///   A strongly-typed resource class for the images of the library (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("UserInterfaceLibrary.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>The alert (warning) icon.</summary>
        internal static global::System.Drawing.Bitmap Alert => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Alert", resourceCulture);

        /// <summary>The error icon.</summary>
        internal static global::System.Drawing.Bitmap Error => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Error", resourceCulture);

        /// <summary>The information icon.</summary>
        internal static global::System.Drawing.Bitmap Information => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Information", resourceCulture);
    }
}
