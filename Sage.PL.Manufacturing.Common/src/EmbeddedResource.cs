using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Sage.PL.Manufacturing.Common
{
    /// <summary>
    /// This class deals with getting resources from an Assembly that 
    /// has had files embedded as a resource inside the Assembly.
    /// </summary>
    public class EmbeddedResource
    {
        /// <summary>
        /// This class has only static members, therefore constructor is made private.
        /// </summary>
        private EmbeddedResource() { }

        /// <summary>
        /// Returns an embedded file Stream from the given assembly.
        /// </summary>
        /// <param name="assembly">Assembly which contains the resource.</param>
        /// <param name="name">End of the resource name.</param>
        /// <returns>
        /// Returns the Stream, null if fails.
        /// </returns>
        public static StreamReader GetStream(Assembly assembly, String name)
        {

            // Determine path  
            string[] resources = assembly.GetManifestResourceNames();

            // The first resource whose full manifest name ends with the given text wins, so a
            // short suffix can match an unintended resource; the match is case-sensitive and
            // culture-sensitive.
            foreach (string resourceName in resources)
            {
                if (resourceName.EndsWith(name))
                {
                    return new System.IO.StreamReader(assembly.GetManifestResourceStream(resourceName));
                }
            }

            // Null when nothing matches; callers must check before reading.
            return null;
        }

        /// <summary>
        /// Returns an embedded file from the given assembly.
        /// </summary>
        /// <param name="assembly">Assembly which contains the resource.</param>
        /// <param name="name">End of the resource name.</param>
        /// <returns>
        /// Returns the contents of the embedded file as a String.
        /// </returns>
       
        public static String GetString(Assembly assembly, String name)
        {
            // GetStream returns null when no resource matches, and so does this call.
            StreamReader reader = GetStream(assembly, name);
            if (reader == null)
                return null;
          
            string text =  reader.ReadToEnd();
            reader.Close();
            return text;
        }

        /// <summary>
        /// Returns an embedded file from this assembly.
        /// </summary>
        /// <param name="name">End of the resource name.</param>
        /// <returns>
        /// Returns the contents of the embedded file as a String.
        /// </returns>
        public static String GetString(String name)
        {
            // Looks only in the assembly that defines EmbeddedResource, not in the caller's
            // assembly.
            return EmbeddedResource.GetString(typeof(EmbeddedResource).Assembly, name);
        }

    }
}
