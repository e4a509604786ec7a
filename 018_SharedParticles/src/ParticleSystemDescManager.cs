using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Shared.Utils;

namespace Shared.Particles
{
    /// <summary>
    /// The store of particle system descriptions, looked up by name. A derived manager assigns the
    /// shared instance and may save more lists in the same file.
    /// </summary>
    public class ParticleSystemDescManager
    {
        #region Members

        public const string DefaultFilename = "Content/ParticleSystemsDesc.xml";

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

        public virtual void Load(Type[] extraTypes)
        {
            Load(DefaultFilename, extraTypes);
        }

        public virtual void Save(Type[] extraTypes)
        {
            Save(DefaultFilename, extraTypes);
        }

        /// <summary>
        /// extraTypes are the derived description types the list may hold. A file that can't be
        /// read leaves the list empty.
        /// </summary>
        public virtual void Load(string filename, Type[] extraTypes)
        {
            List<ParticleSystemDesc> list = GenericIO<List<ParticleSystemDesc>>.Load(filename, extraTypes);
            systems = (list != null) ? list : new List<ParticleSystemDesc>();
        }

        public virtual void Save(string filename, Type[] extraTypes)
        {
            GenericIO<List<ParticleSystemDesc>>.Save(systems, filename, extraTypes);
        }

        #endregion
    }
}
