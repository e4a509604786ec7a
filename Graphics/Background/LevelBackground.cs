using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using EcoFishSetupInfo;
using Shared.Graphics;
using Shared.Utils;
using System.IO;

namespace Graphics.Background {
    // this guy will be responsible for
    // - Load the proper background stuff for a given level index
    // - Animating the given stuff for a level index
    public class LevelBackground {
        // relative path for the background images
        public const string BackgroundImagesDir = "Backgrounds/BackgroundImages";

        private GraphicsDevice graphics;
        private ContentManager content;
        private CanvasInfo canvasInfo;
        private LightFishCamera camera;
        private OrthographicCamera canvasCamera;

        private EcoFishSetupInfo.LevelBackgroundDesc desc;
        private int levelIndex;

        private List<BackgroundElemBase> elements;

        // getters and setters
        public GraphicsDevice Graphics {
            get { return graphics; }
        }
        public ContentManager Content {
            get { return content; }
        }
        public BaseCamera Camera {
            get { return camera; }
        }
        public BaseCamera CanvasCamera {
            get { return canvasCamera; }
        }
        

        // Simplified render if graphics don't support multi render target
        private bool useSimplifiedRender = false;
        private Texture2D nonPollutedTexture;
        private Texture2D pollutedTexture;
        private VertexPositionColorTexture[] simplifiedRenderVerts;
        private BasicEffect effect;

        // internal texture retainers
        private MegaTexture megaTextureNormal;
        public MegaTexture MegaTextureNormal {
            get { return megaTextureNormal; }
        }
        private MegaTexture megaTextureContaminated;
        public MegaTexture MegaTextureContaminated {
            get { return megaTextureContaminated; }
        }

        // batches
        private MegaTextureBatch batch;
        public MegaTextureBatch Batch {
            get { return batch; }
        }
        private MegaTextureBatch pollutedBatch;
        public MegaTextureBatch PollutedBatch {
            get { return pollutedBatch; }
        }

        // render target (same as Game1)
        private static RenderTarget2D pollutedRenderTarget;
        public Texture2D PollutedRenderTarget {
            get { return useSimplifiedRender ? pollutedTexture : pollutedRenderTarget; }
        }

        internal List<BackgroundElemBase> Elements {
            get { return elements; }
        }

        public bool UseSimplifiedRender {
            get { return useSimplifiedRender; }
        }

        public LevelBackground() { }

        public void Init(GraphicsDevice graphics, ContentManager content, LightFishCamera camera,
                         EcoFishSetupInfo.LevelBackgroundDesc desc, CanvasInfo canvasInfo, int levelIndex) {
            this.graphics = graphics;
            this.desc = desc;
            this.camera = camera;
            this.canvasInfo = canvasInfo;

            // init canvas camera
            canvasCamera = new OrthographicCamera();
            canvasCamera.SetCamera(Vector3.Zero, canvasInfo.Width, canvasInfo.Height);

            // destructivly update canvas camera
            canvasCamera.Direction = camera.Direction;
            canvasCamera.Distance = camera.Distance;
            canvasCamera.Up = camera.Up;

            // use a separate content manager with the same root
            this.content = new ContentManager(content.ServiceProvider, content.RootDirectory);

            // init retainers
            elements = new List<BackgroundElemBase>();

            // set correct index
            this.levelIndex = levelIndex;
        }

        public void LoadContent(string simplifiedRenderFilename) {
            // Create effect for megatextures to use
            effect = new BasicEffect(graphics);

            // mega texture created (but every tag will be created from here)
            // split batch between not contaminated and contaminated regions
            useSimplifiedRender = false;

            megaTextureNormal = new MegaTexture(graphics, 2048, 1024, 32, true);
            megaTextureContaminated = new MegaTexture(graphics, 2048, 1024, 32, true);
            
            batch = new MegaTextureBatch(graphics, effect, megaTextureNormal);
            pollutedBatch = new MegaTextureBatch(graphics, effect, megaTextureContaminated);

            // dont load it once again, only once per level
            if (pollutedRenderTarget == null) {
                // just to avoid creating more render targets
                pollutedRenderTarget = new RenderTarget2D(graphics, GameConstants.NativeGameWidth, GameConstants.NativeGameHeight, false, SurfaceFormat.Color, DepthFormat.Depth24);
            }

            // Elements add their images to the mega textures while they are created, so their
            // creation must sit between Start and End.
            megaTextureNormal.StartCreatingTexture();
            megaTextureContaminated.StartCreatingTexture();

            // Configured to the level index (when creating elements!)
            for (int i = 0; i < desc.Elements.Count; ++i) {
                BackgroundElemBase bgElem = BackgroundElemBase.CreateBackgroundElement(this, desc.Elements[i]);

                // only add elems that are valid
                if (bgElem != null) {
                    elements.Add(bgElem);
                }
            }

            megaTextureNormal.EndCreatingTexture();
            megaTextureContaminated.EndCreatingTexture();

            // sort elements by depth
            elements.Sort(CompareBackgoundElems);
        }

        // loads this without polluted background for minimap
        public void LoadNonPollutedContent(string simplifiedRenderFilename) {
            // Create effect for megatextures to use
            effect = new BasicEffect(graphics);

            // mega texture created (but every tag will be created from here)
            useSimplifiedRender = false;

            megaTextureNormal = new MegaTexture(graphics, 2048, 1024, 32, true);
            // After this load there is no polluted batch or texture, so only clean rendering may
            // be requested.
            megaTextureContaminated = null;

            batch = new MegaTextureBatch(graphics, effect, megaTextureNormal);
            pollutedBatch = null;

            megaTextureNormal.StartCreatingTexture();

            // Configured to the level index (when creating elements!)
            for (int i = 0; i < desc.Elements.Count; ++i) {
                Log.WriteLine("Loading element " + i);
                BackgroundElemBase bgElem = BackgroundElemBase.CreateBackgroundElement(this, desc.Elements[i]);

                // only add elems that are valid
                if (bgElem != null) {
                    elements.Add(bgElem);
                }
            }

            megaTextureNormal.EndCreatingTexture();

            // sort elements by depth
            elements.Sort(CompareBackgoundElems);
        }

        public void UnloadContent() {
            // call unloads to release textures (since bg elems will be created elsewhere, they will bring
            // textures to their mega textures)
            while (elements.Count > 0) {
               elements[elements.Count - 1].UnloadContent();
               elements.RemoveAt(elements.Count - 1);
            }

            // dont destroy render target - will do it at the end

            batch = null;
            Console.WriteLine("Releasing the mega textures memory");
            if (megaTextureNormal != null)
                megaTextureNormal.Unload();
            megaTextureNormal = null;

            if (megaTextureContaminated != null)
                megaTextureContaminated.Unload();
            megaTextureContaminated = null;

            effect = null;
            desc = null;
            graphics = null;
            // This frees what the background's own content manager loaded; the render target is
            // kept.
            content.Unload();
            content = null;
        }

        // used to sort the elements list
        public static int CompareBackgoundElems(BackgroundElemBase a, BackgroundElemBase b) {
            if (a.Z < b.Z)
                return 1;
            else if (a.Z > b.Z)
                return -1;
            else
                return 0;
        }

        public void Update(float dt) {
            // let elems update
            for (int i = 0; i < elements.Count; ++i) {
                elements[i].Update(dt);
            }
        }

        // render (IF CONTAMINATED use the screen shot camera, so it's rendering 
        // only the image rendering section!)
        public void Render(float dt, bool contaminated) {
            // Contaminated rendering uses the canvas camera so it covers the image area rather
            // than the live view.
            BaseCamera _camera = (contaminated) ? (BaseCamera)canvasCamera : this.camera;
            MegaTextureBatch _batch = (contaminated) ? pollutedBatch : this.batch;
            Render(dt, contaminated, _camera, _batch, true);
        }

        // render - contaminated is only a parameter - so that the
        // render class can use deffered render, we are not gonna change camera at all
        public void Render(float dt, bool contaminated, BaseCamera camera, MegaTextureBatch batch,
                           bool renderFishBanks) {

            if (useSimplifiedRender) {
                SimplifiedRender(contaminated);
                return;
            }

            // we gonna set blend state (and we are not gonna change it afterwards
            // as all background items can render with the same blend config (no
            // one was implemented so far that would demand a different one)
            BlendState prevState = graphics.BlendState;
            RasterizerState prevDevState = graphics.RasterizerState;
            DepthStencilState prevDepthState = graphics.DepthStencilState;

            graphics.BlendState = BlendState.AlphaBlend;
            graphics.RasterizerState = RasterizerState.CullNone;
            // Depth testing is off, so draw order alone, set by the Z sort, decides visibility.
            graphics.DepthStencilState = DepthStencilState.None;

            // tell camera to setup some stuff in the core game batch/basic effect
            camera.SetBasicEffect(effect);

            for (int i = 0; i < elements.Count; ++i) {
                // Fish banks can be left out, for example when producing a static image.
                if (renderFishBanks || elements[i].Type != LevelBackgroundElementType.FishBank) {
                    elements[i].Render(dt, contaminated);
                }
            }

            // Only the batch passed in is flushed. Elements that flush their own batch, like the
            // fairies, are already drawn by now.
            batch.Flush();

            graphics.BlendState = prevState;
            graphics.RasterizerState = prevDevState;
            graphics.DepthStencilState = prevDepthState;
        }

        public void DebugRender(DrawHelper drawer) {
            for (int i = 0; i < elements.Count; ++i) {
                elements[i].DebugRender(drawer);
            }
        }

        // render image is deprecated - render can handle the images just fine
        public void RenderImage(bool contaminated, BaseCamera camera) {
            MegaTextureBatch batch = (contaminated) ? pollutedBatch : this.batch;
            // This is a fixed step of about 1/60 second; fish banks are left out of the image.
            Render(0.01666f, contaminated, camera, batch, false);
        }

        // render uncovered texture uses render target pollutedRenderTarget to render the
        // uncovered regions of the screen
        public void RenderUncoveredTexture(float dt) {
            if (!useSimplifiedRender) {
                // The current targets are saved so they can be restored after drawing off-screen.
                RenderTargetBinding[] targets = graphics.GetRenderTargets();
                graphics.SetRenderTarget(pollutedRenderTarget);

                // render all the stuff directly
                graphics.Clear(Color.Blue);
                Render(dt, true);

                graphics.SetRenderTargets(targets);
            }
        }

        public void UpdateBackground() {
            foreach (BackgroundElemBase elem in elements) {
                // Each element is re-applied with its own current description, which rebuilds fish
                // banks and fairies.
                elem.UpdateDesc(elem.Desc);
            }
        }

        private void SimplifiedRender(bool contaminated) {
            BlendState prevState = graphics.BlendState;
            RasterizerState prevDevState = graphics.RasterizerState;
            DepthStencilState prevDepthState = graphics.DepthStencilState;

            graphics.BlendState = BlendState.Opaque;
            graphics.RasterizerState = RasterizerState.CullNone;
            graphics.DepthStencilState = DepthStencilState.None;

            camera.SetBasicEffect(effect);

            // Assumes non-contaminated region
            effect.Texture = nonPollutedTexture;
            effect.CurrentTechnique.Passes[0].Apply();

            // Two triangles in a strip make one full-screen quad from four vertices.
            graphics.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleStrip,
                simplifiedRenderVerts, 0, 2);

            graphics.BlendState = prevState;
            graphics.RasterizerState = prevDevState;
            graphics.DepthStencilState = prevDepthState;
        }

        // static methods to load/save images for each level

        public static string PollutedBackgroundImageFilename(int levelIndex) {
            // For example, level 3 gives "PollutedBackground_3" and "NonPollutedBackground_3".
            string baseFilename = "Background_" + levelIndex;

            string filename = "Polluted" + baseFilename;
            return filename;
        }

        public static string NonPollutedBackgroundImageFilename(int levelIndex) {
            string baseFilename = "Background_" + levelIndex;

            string filename = "NonPolluted" + baseFilename;
            return filename;
        }

        public static string PollutedBackgroundImagePath(int levelIndex) {
            string filename = PollutedBackgroundImageFilename(levelIndex);

            string path = System.IO.Path.Combine(BackgroundImagesDir, filename);

            return path;
        }

        public static string NonPollutedBackgroundImagePath(int levelIndex) {
            string filename = NonPollutedBackgroundImageFilename(levelIndex);

            string path = System.IO.Path.Combine(BackgroundImagesDir, filename);

            return path;
        }

        public static string PollutedBackgroundImagePath(string filename) {
            string pollutedFilename = filename;
            // This strips a leading "Non", so "NonPollutedBackground_3" maps to
            // "PollutedBackground_3". Other names pass through unchanged.
            if (filename.StartsWith("Non")) {
                pollutedFilename = filename.Substring(3);
            }

            string path = System.IO.Path.Combine(BackgroundImagesDir, pollutedFilename);

            return path;
        }

        public static string NonPollutedBackgroundImagePath(string filename) {
            string path = System.IO.Path.Combine(BackgroundImagesDir, filename);

            return path;
        }
    }
}
