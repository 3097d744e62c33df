namespace AddressBook.Resources {
    using System.Reflection;
    using System.Drawing;
    using System.IO;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
	public class Resource {
        /// <summary>
        /// Returns an image embedded in a resource file.
        /// </summary>
        public static Image GetImage(string resourceName) {
            // The stream stays open, as GDI+ needs it for the image's lifetime.
            return Image.FromStream(GetStream(resourceName));
        }

        /// <summary>
        /// Returns the given embedded resource as a stream.
        /// </summary>
        public static Stream GetStream(string resourceName) {
            // Manifest resource names are prefixed with the default namespace and folder, so
            // callers pass only the file name.
            resourceName = "AddressBook.Resources." + resourceName;
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        }
	}
}
