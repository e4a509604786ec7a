using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Graphics;
using Shared.ResourceManagement;
using Shared.Utils;

namespace Graphics.Background {
    /// <summary>
    /// One element of a level background, drawn in the clean (normal) and the polluted
    /// (contaminated) look, each with its own texture from the background's mega textures.
    /// </summary>
    public abstract class BackgroundElemBase {
        protected LevelBackground background;
        protected LevelBackgroundElementDesc desc;

        protected Texture2D textureNormal;
        protected Texture2D textureContaminated;

        public Vector3 MaskNormal;
        public Vector3 MaskContaminated;

        public abstract LevelBackgroundElementType Type {
            get;
        }

        public LevelBackgroundElementDesc Desc {
            get { return desc; }
        }

        // the bigger, the further from the camera
        public float Z {
            get { return desc.Z; }
        }

        protected BackgroundElemBase(LevelBackground background, LevelBackgroundElementDesc desc) {
            this.background = background;
            SetDesc(desc);
        }

        // factory: one element per description type, null for an unknown type
        public static BackgroundElemBase CreateBackgroundElement(LevelBackground background, LevelBackgroundElementDesc desc) {
            switch (desc.ElementType) {
                case LevelBackgroundElementType.Static:
                    return new BackgroundStaticElem(background, desc);
                case LevelBackgroundElementType.Godray:
                    return new BackgroundGodray(background, desc);
                case LevelBackgroundElementType.FishBank:
                    return new BackgroundFishBank(background, desc);
                case LevelBackgroundElementType.Algae:
                    return new BackgroundAlgae(background, desc);
                case LevelBackgroundElementType.FairiesLayer:
                    return new BackgroundFairiesLayer(background, desc);
                default:
                    return null;
            }
        }

        public virtual void UnloadContent() {
            textureNormal = null;
            textureContaminated = null;
        }

        public virtual void Update(float dt) {
        }

        public virtual void Render(float dt, bool contaminated) {
        }

        public virtual void DebugRender(DrawHelper drawer) {
        }

        public virtual void UpdateDesc(LevelBackgroundElementDesc desc) {
            SetDesc(desc);
        }

        private void SetDesc(LevelBackgroundElementDesc desc) {
            this.desc = desc;
            MaskNormal = desc.MaskNormal;
            MaskContaminated = desc.MaskContaminated;

            // a background loaded without its polluted look has no contaminated mega texture
            textureNormal = LoadTexture(desc.TextureNormal, background.MegaTextureNormal);
            textureContaminated = LoadTexture(desc.TextureContaminated, background.MegaTextureContaminated);
        }

        // loads through the textures manager or the background's content, and adds the texture
        // to the mega texture; null when there is no name, no mega texture or no such texture
        private Texture2D LoadTexture(string filename, MegaTexture megaTexture) {
            if (String.IsNullOrEmpty(filename) || megaTexture == null)
                return null;

            Texture2D texture = null;
            try {
                if (TexturesManager.Instance != null && TexturesManager.Instance.TextureAvailable(filename))
                    texture = TexturesManager.Instance[filename];
                else
                    texture = background.Content.Load<Texture2D>(filename);
            }
            catch (Exception e) {
                Log.WriteLine(e.ToString());
            }

            if (texture != null)
                megaTexture.AddTexture(texture);
            return texture;
        }
    }
}
