/*
 * Extends the particle-system descriptor manager with two more descriptor lists, one for matrix
 * systems and one for wave systems. All three lists are stored together in one file through
 * GenericIO and the nested SaveInfo. The manager is a singleton kept in the base class's static
 * instance: Create installs it, and FXInstance casts it back, giving null if a different manager
 * type was installed first. Lookups by index return null when the index is out of range. Lookups
 * by name return the first match in list order, and removal by name removes only that first match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Shared.Utils;
using Shared.Particles;

namespace Graphics {
    public class FXSystemDescManager : ParticleSystemDescManager {
        /// <summary>
        /// Both lists keep insertion order. Add does no name check, so duplicate names can coexist,
        /// and only the earliest one can be reached by name.
        /// </summary>
        private List<MatrixDesc> matrices;
        private List<WaveSystemDesc> waveSystems;

        public static FXSystemDescManager FXInstance {
            get { return ParticleSystemDescManager.instance as FXSystemDescManager; }
        }

        #region MatrixSystems
        public int NumMatrixSystems {
            get { return matrices.Count; }
        }

        public ReadOnlyCollection<MatrixDesc> MatrixSystems {
            // Builds a new read-only wrapper on every call. The wrapper still reflects later
            // additions and removals, but callers cannot change the list through it.
            get { return new ReadOnlyCollection<MatrixDesc>(matrices); }
        }
        #endregion
        #region WaveSystems
        public int NumWaveSystems {
            get { return waveSystems.Count; }
        }

        public ReadOnlyCollection<WaveSystemDesc> WaveSystems {
            get { return new ReadOnlyCollection<WaveSystemDesc>(waveSystems); }
        }
        #endregion

        #region Contructor
        public FXSystemDescManager() {
            matrices = new List<MatrixDesc>();
            waveSystems = new List<WaveSystemDesc>();
        }
        #endregion

        #region MatrixSystems
        /// <summary>
        /// A negative index or one at or past Count gives null instead of throwing.
        /// </summary>
        public MatrixDesc GetMatrixSystemDesc(int index) {
            if (index >= 0 && index < matrices.Count)
                return matrices[index];

            return null;
        }

        /// <summary>
        /// Names are compared with string ==, which is ordinal and case-sensitive.
        /// </summary>
        public MatrixDesc GetMatrixSystemDesc(string name) {
            foreach (MatrixDesc mat in matrices) {
                if (mat.Name == name)
                    return mat;
            }
            return null;
        }

        public void AddMatrixSystem(MatrixDesc desc) {
            matrices.Add(desc);
        }

        public void RemoveMatrixSystemDesc(MatrixDesc system) {
            // Removes the first equal entry. If the entry is not present, the list is left as it
            // is.
            matrices.Remove(system);
        }

        /// <summary>
        /// Only the first descriptor with this name is removed, so later duplicates remain.
        /// </summary>
        public void RemoveMatrixSystemDesc(string name) {
            MatrixDesc mat = GetMatrixSystemDesc(name);
            if (mat != null)
                RemoveMatrixSystemDesc(mat);
        }
        #endregion
        #region WaveSystems
        public WaveSystemDesc GetWaveSystemDesc(int index) {
            if (index >= 0 && index < waveSystems.Count)
                return waveSystems[index];

            return null;
        }

        public WaveSystemDesc GetWaveSystemDesc(string name) {
            foreach (WaveSystemDesc wav in waveSystems) {
                if (wav.Name == name)
                    return wav;
            }
            return null;
        }

        public void AddWaveSystem(WaveSystemDesc desc) {
            waveSystems.Add(desc);
        }

        public void RemoveWaveSystemDesc(WaveSystemDesc system) {
            waveSystems.Remove(system);
        }

        public void RemoveWaveSystemDesc(string name) {
            WaveSystemDesc wav = GetWaveSystemDesc(name);
            if (wav != null)
                RemoveWaveSystemDesc(wav);
        }
        #endregion

        #region IO Functions
        /// <summary>
        /// The parameterless overloads use one fixed path relative to the working directory, shared
        /// by Load and Save.
        /// </summary>
        public override void Load(Type[] extraTypes) {
            Load("Content/ParticleSystemsDesc.xml", extraTypes);
        }

        public override void Save(Type[] extraTypes) {
            Save("Content/ParticleSystemsDesc.xml", extraTypes);
        }
        #endregion

        public override void Load(string filename, Type[] extraTypes) {
            // When GenericIO yields null, all three lists are reset to empty, so the accessors
            // never meet a null list afterwards.
            SaveInfo info = GenericIO<SaveInfo>.Load(filename, extraTypes);
            if (info == null) {
                systems = new List<ParticleSystemDesc>();
                matrices = new List<MatrixDesc>();
                waveSystems = new List<WaveSystemDesc>();
                return;
            }
            // Lists are taken from the loaded object as they are; a matrix or wave list missing
            // from the file is replaced by an empty one.
            systems = info.particleSystems;
            matrices = info.matrices ?? new List<MatrixDesc>();
            waveSystems = info.waveSystems ?? new List<WaveSystemDesc>();
        }

        public override void Save(string filename, Type[] extraTypes) {
            SaveInfo info = new SaveInfo();
            // The live lists are handed to the SaveInfo by reference, not rebuilt.
            info.particleSystems = systems;
            info.matrices = matrices;
            info.waveSystems = waveSystems;
            GenericIO<SaveInfo>.Save(info, filename, extraTypes);
        }

        /// <summary>
        /// Holds all three lists so that one object can go through GenericIO for both reading and
        /// writing.
        /// </summary>
        public class SaveInfo {
            public List<ParticleSystemDesc> particleSystems;
            public List<MatrixDesc> matrices;
            public List<WaveSystemDesc> waveSystems;
        }

        /// <summary>
        /// Does nothing if a manager instance already exists.
        /// </summary>
        public static void Create() {
            // The only assignment to the shared instance here. Once any manager exists, later
            // calls do nothing, even if that manager is not an FXSystemDescManager.
            if (ParticleSystemDescManager.instance == null)
                ParticleSystemDescManager.instance = new FXSystemDescManager();
        }
    }
}
