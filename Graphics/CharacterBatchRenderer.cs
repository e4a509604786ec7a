using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// Project includes
using Shared.Graphics;
using Shared.Utils;

namespace Graphics
{
    // Class to store rendering related stuff
    public class CharacterBatchRenderer
    {
        /// <summary>
        /// Buffer size for the character renderer
        /// </summary>
        public const int BufferSize = 1024;

        #region Members

        /// <summary>
        /// Kept only as a reference; this class creates no buffer of BufferSize itself.
        /// </summary>
        GraphicsDevice graphics;

        #endregion

        #region Types

        // Object that stores the rendering info for one part of the batch
        public class BatchInfo
        {
            // Rendering state data
            public bool textureEnabled;
            public Texture texture;
            public Vector3 diffuseColor;
            public Matrix transform;

            #region Public methods
            
            public BatchInfo()
            {
            }

            #endregion
        }

        #endregion

        #region Public methods

        public CharacterBatchRenderer(GraphicsDevice graphics)
        {
            this.graphics = graphics;
        }

        #endregion
    }
}
