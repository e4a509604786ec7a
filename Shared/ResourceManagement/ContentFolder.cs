using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Shared.ResourceManagement
{
    /// <summary>
    /// Lists the assets of a content folder and normalizes asset names, for the resource managers.
    /// </summary>
    internal static class ContentFolder
    {
        /// <summary>
        /// The names of every .xnb asset under the folder (searched recursively), relative to the
        /// content root, without extension and with '/' separators. None if the folder is missing.
        /// </summary>
        public static List<string> GetAssetNames(ContentManager content, string folder)
        {
            List<string> names = new List<string>();
            string root = Path.Combine(AppContext.BaseDirectory, content.RootDirectory);
            string dir = Path.Combine(root, folder);
            if (!Directory.Exists(dir))
            {
                Shared.Utils.Log.WriteWarning("Content folder not found: " + dir);
                return names;
            }

            foreach (string file in Directory.GetFiles(dir, "*.xnb", SearchOption.AllDirectories))
            {
                string name = Path.GetRelativePath(root, file);
                names.Add(Normalize(name.Substring(0, name.Length - ".xnb".Length)));
            }
            return names;
        }

        /// <summary>
        /// Asset names are compared with '/' separators, so "Sounds\\x" and "Sounds/x" are one.
        /// </summary>
        public static string Normalize(string name)
        {
            return name == null ? "" : name.Replace('\\', '/');
        }
    }
}
