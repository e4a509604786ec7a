using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Shared.Utils;

namespace Shared.ResourceManagement
{
    /// <summary>
    /// Loads whole content folders of textures up front and hands them out by asset name.
    /// </summary>
    public class TexturesManager
    {
        #region Singleton

        private static TexturesManager instance;

        public static TexturesManager Instance
        {
            get { return instance; }
        }

        public static void Create(ContentManager content)
        {
            instance = new TexturesManager(content);
        }

        public static void Destroy()
        {
            instance = null;
        }

        #endregion

        private ContentManager content;
        private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>(StringComparer.OrdinalIgnoreCase);

        private TexturesManager(ContentManager content)
        {
            this.content = content;
        }

        /// <summary>
        /// The texture of that asset name, or null if it hasn't been loaded.
        /// </summary>
        public Texture2D this[string name]
        {
            get
            {
                Texture2D texture;
                textures.TryGetValue(ContentFolder.Normalize(name), out texture);
                return texture;
            }
        }

        public bool TextureAvailable(string name)
        {
            return textures.ContainsKey(ContentFolder.Normalize(name));
        }

        /// <summary>
        /// Loads every texture under the content folder (e.g. "Characters").
        /// </summary>
        public void LoadTextures(string folder)
        {
            foreach (string name in ContentFolder.GetAssetNames(content, folder))
            {
                try
                {
                    textures[name] = content.Load<Texture2D>(name);
                }
                catch (Exception e)
                {
                    Log.WriteErrorLine("Error loading texture " + name + ": " + e.Message);
                }
            }
        }
    }
}
