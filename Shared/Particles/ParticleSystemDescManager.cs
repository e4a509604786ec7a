using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Shared.Particles
{
    /// <summary>
    /// The store of particle system descriptions, looked up by name. A derived manager assigns the
    /// shared instance and may save more lists in the same file.
    /// </summary>
    public abstract class ParticleSystemDescManager
    {
        #region Members

        protected static ParticleSystemDescManager instance;

        protected List<ParticleSystemDesc> systems;

        #endregion

        #region Properties

        /// <summary>
        /// Null until a manager is created
        /// </summary>
        public static ParticleSystemDescManager Instance
        {
            get { return instance; }
        }

        public int NumParticleSystems
        {
            get { return systems.Count; }
        }

        public ReadOnlyCollection<ParticleSystemDesc> ParticleSystems
        {
            get { return new ReadOnlyCollection<ParticleSystemDesc>(systems); }
        }

        #endregion

        #region Public methods

        public ParticleSystemDescManager()
        {
            systems = new List<ParticleSystemDesc>();
        }

        /// <summary>
        /// Returns the first description with that name, or null if there is none
        /// </summary>
        public ParticleSystemDesc GetParticleSystemDesc(string name)
        {
            foreach (ParticleSystemDesc desc in systems)
            {
                if (desc.Name == name)
                    return desc;
            }
            return null;
        }

        #endregion

        #region IO Functions

        public abstract void Load(Type[] extraTypes);

        public abstract void Save(Type[] extraTypes);

        /// <summary>
        /// extraTypes are the derived description types the list may hold.
        /// </summary>
        public abstract void Load(string filename, Type[] extraTypes);

        public abstract void Save(string filename, Type[] extraTypes);

        #endregion
    }
}
