using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Shared.Utils;

namespace Shared.ResourceManagement
{
    /// <summary>
    /// Loads whole content folders of sound effects up front and hands them out by asset name.
    /// </summary>
    public class SoundFXManager
    {
        #region Singleton

        private static SoundFXManager instance;

        public static SoundFXManager Instance
        {
            get { return instance; }
        }

        public static void Create(ContentManager content)
        {
            instance = new SoundFXManager(content);
        }

        public static void Destroy()
        {
            instance = null;
        }

        #endregion

        private ContentManager content;
        private Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>(StringComparer.OrdinalIgnoreCase);

        private SoundFXManager(ContentManager content)
        {
            this.content = content;
        }

        /// <summary>
        /// The sound of that asset name, or null if it hasn't been loaded.
        /// </summary>
        public SoundEffect this[string name]
        {
            get
            {
                SoundEffect sound;
                sounds.TryGetValue(ContentFolder.Normalize(name), out sound);
                return sound;
            }
        }

        public bool SoundAvailable(string name)
        {
            return sounds.ContainsKey(ContentFolder.Normalize(name));
        }

        /// <summary>
        /// Loads every sound effect under the content folder (e.g. "Sounds").
        /// </summary>
        public void LoadSounds(string folder)
        {
            foreach (string name in ContentFolder.GetAssetNames(content, folder))
            {
                try
                {
                    sounds[name] = content.Load<SoundEffect>(name);
                }
                catch (Exception e)
                {
                    Log.WriteErrorLine("Error loading sound " + name + ": " + e.Message);
                }
            }
        }
    }
}
