/*
 * Reads a PlatformSignalMapping from an XML file with XmlSerializer. A relative path is resolved
 * against the folder holding the executing assembly. Failures inside the load, including a missing
 * file, are logged and rethrown as a general Exception that names the resolved path and wraps the
 * cause.
 */
namespace StateSignalMapping
{
    using System;
    using System.Reflection;
    using System.Xml.Serialization;
    using System.IO;
    using log4net;

    public static class XmlTableLoader
    {
        private static ILog _logger = LogManager.GetLogger(typeof(XmlTableLoader));

        /// <summary>
        /// Loads the platform status lock singal mapping table
        /// </summary>
        /// <param name="filePath">the full name to the xml file to be loaded</param>
        /// <returns>A PlatformSignalMapping object containing the mapped states</returns>
        public static PlatformSignalMapping LoadMappingTable(string filePath)
        {
            // A rooted path is used as given; otherwise, for example, "maps/table.xml" becomes
            // that name under the assembly's folder. This runs before the try, so its exceptions
            // are not wrapped.
            var fullPath = Path.IsPathRooted(filePath) ? filePath : Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filePath);
            try
            {
                if (File.Exists(fullPath))
                {
                    var xmlDeserializer = new XmlSerializer(typeof(PlatformSignalMapping));
                    // The using declaration closes the stream when the method returns, after
                    // deserialization has finished.
                    using var fileStream= File.OpenRead(fullPath);
                    return (PlatformSignalMapping)xmlDeserializer.Deserialize(fileStream);
                }

                if (string.IsNullOrEmpty(fullPath))
                {
                    _logger.Error("Unable to load the mapping file, the given file path was null or empty");
                    throw new Exception("Unable to load the mapping file, the given file path was null or empty");
                }
                _logger.Error("Unable to find mapping file a the location: " + fullPath);
                throw new Exception("Unable to find mapping file a the location: " + fullPath);
            }
            catch(Exception exception)
            {
                var message = "Unable to load singal/state xml table";
                if (fullPath != null)
                {
                    message += (" from file: " + fullPath);
                }
                _logger.Error(message, exception);
                throw new Exception(message, exception);
            }
        }
    }
}
