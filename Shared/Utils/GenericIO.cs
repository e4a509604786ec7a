using System;
using System.IO;
using System.Xml.Serialization;

namespace Shared.Utils
{
    /// <summary>
    /// Loads and saves an object of type T as an XML file. A missing or unreadable file loads as
    /// null (the default of T); a failed save returns false. Neither throws.
    /// </summary>
    public static class GenericIO<T>
    {
        public static T Load(string filename)
        {
            return Load(filename, new Type[0]);
        }

        public static T Load(string filename, Type[] extraTypes)
        {
            if (!File.Exists(filename))
            {
                return default(T);
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T), extraTypes);
                using (FileStream stream = File.OpenRead(filename))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Log.WriteErrorLine("Error loading " + filename);
                Log.WriteErrorLine(e.ToString());
                return default(T);
            }
        }

        public static bool Save(T obj, string filename)
        {
            return Save(obj, filename, new Type[0]);
        }

        /// <summary>
        /// The folder of the file is created if it doesn't exist.
        /// </summary>
        public static bool Save(T obj, string filename, Type[] extraTypes)
        {
            try
            {
                string folder = Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                XmlSerializer serializer = new XmlSerializer(typeof(T), extraTypes);
                using (FileStream stream = File.Create(filename))
                {
                    serializer.Serialize(stream, obj);
                }
                return true;
            }
            catch (Exception e)
            {
                Log.WriteErrorLine("Error saving " + filename);
                Log.WriteErrorLine(e.ToString());
                return false;
            }
        }
    }
}
