using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Utils;

namespace Shared.Graphics
{
    /// <summary>
    /// Packs many source textures into one shared texture on a grid of square sectors and maps
    /// their UVs into it. A texture takes whole sectors, so its size is rounded up to a multiple of
    /// the sector size.
    /// </summary>
    public class MegaTexture
    {
        public class TextureInfo
        {
            public Texture2D origTexture;
            public Vector2 pos;
            public Vector2 size;
        }

        /// <summary>
        /// These two UV margins are never read inside this class.
        /// </summary>
        public const float SmallTextureUVMargin = 0.005f;
        public const float BigTextureUVMargin = 0.0025f;
        public const int DefaultSectorSize = 16;

        /// <summary>
        /// Default for ImmediateMode when a constructor without that argument is used. In immediate
        /// mode no texture is created and the add and create calls do nothing and return true.
        /// </summary>
        public static bool EditorMode = false;

        private GraphicsDevice  graphics;
        private Texture2D       texture;
        private Texture2D       plainColorTexture;
        /// <summary>
        /// Takes as key the original Texture2D and gives as content its information in the megaTexture
        /// </summary>
        public Dictionary<Texture2D, TextureInfo> infos;
        /// <summary>
        /// We are dividing the mega texture in sectors and we mark them as used or not. Each sector is a sectorSize x sectorSize block of pixels
        /// </summary>
        private bool[,] usedSectors;
        private int totalSectorsX;
        private int totalSectorsY;
        private bool autoCreation;
        private bool creatingTexture;
        private Color[] megaData;
        /// <summary>
        /// Sector width and height in pixels. With the default of 16, a 1024x512 mega texture has
        /// 64x32 sectors.
        /// </summary>
        private int sectorSize = DefaultSectorSize;
        public bool ImmediateMode { get; set; }
        public GraphicsDevice Graphics
        {
            get { return graphics; }
        }
        public Texture2D Texture
        {
            get { return texture; }
        }
        public Texture2D PlainColorTexture
        {
            get { return plainColorTexture; }
        }
        public int Width
        {
            get { return texture.Width; }
        }
        public int Height
        {
            get { return texture.Height; }
        }
        /// <summary>
        /// Whether the megaTexture is being automatically created when new textures are added
        /// </summary>
        public bool AutoCreation
        {
            get { return autoCreation; }
            // Only a real change of state starts or ends a creation batch, so setting the same
            // value twice does not reopen or flush the CPU copy.
            set
            {
                if ( autoCreation == false && value == true )
                {
                    StartCreatingTexture( );
                }
                else if( autoCreation == true && value == false )
                {
                    EndCreatingTexture( );
                }
                autoCreation = value;
            }
        }

        public MegaTexture( GraphicsDevice graphics, int width, int height )
            :this(graphics, width, height, DefaultSectorSize, EditorMode )
        {
        }

        public MegaTexture( GraphicsDevice graphics, int width, int height, int sectorSize )
            :this( graphics, width, height, sectorSize, EditorMode )
        {
        }

        public MegaTexture(GraphicsDevice graphics, int width, int height, int sectorSize, bool immediateMode )
        {
            ImmediateMode = immediateMode;
            this.sectorSize = sectorSize;
            Init(graphics, width, height);
        }

        /// <summary>
        /// Frees all sectors, forgets all entries and clears the GPU texture to transparent.
        /// plainColorTexture is kept but is no longer registered, so the next null add registers it
        /// again.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < totalSectorsX; ++i)
            {
                for (int j = 0; j < totalSectorsY; ++j)
                {
                    usedSectors[i, j] = false;
                }
            }
            infos.Clear();

            // Needs the texture created in non-immediate mode; in immediate mode texture is null
            // and this throws.
            Color[] textureData = new Color[texture.Width * texture.Height];
            for (int i = 0; i < textureData.Length; ++i)
            {
                textureData[i] = new Color( 0, 0, 0, 0 );
            }
            texture.SetData<Color>( textureData );
        }

        /// <summary>
        /// Drops every reference. The object must not be used after this, because every member that
        /// touches infos or texture will throw.
        /// </summary>
        public void Unload()
        {
            megaData = null;
            usedSectors = null;
            if (infos != null)
            {
                infos.Clear();
            }
            infos = null;
            plainColorTexture = null;
            texture = null;
            graphics = null;
        }

        private void Init( GraphicsDevice graphics, int width, int height )
        {
            Console.WriteLine("[TextureMemory] Creating mega texture");
            this.graphics = graphics;
            // Integer division drops any leftover pixels. A width of 1000 with sectors of 16 gives
            // 62 sectors, and the last 8 columns are never used.
            totalSectorsX = width / sectorSize;
            totalSectorsY = height / sectorSize;

            // Initialize all sectors as unused
            usedSectors = new bool[totalSectorsX, totalSectorsY];
            for (int i = 0; i < totalSectorsX; ++i)
            {
                for (int j = 0; j < totalSectorsY; ++j)
                {
                    usedSectors[i, j] = false;
                }
            }

            infos = new Dictionary<Texture2D,TextureInfo>();

            // Create the mega texture
            if( !ImmediateMode )
            {
                texture = new Texture2D( graphics, width, height );
                Color[] textureData = new Color[width * height];
                for (int i = 0; i < textureData.Length; ++i)
                {
                    textureData[i] = new Color( 0, 0, 0, 0 );
                }
                texture.SetData<Color>( textureData );
            }
        }
        /// <summary>
        /// Reads the GPU texture into megaData so that CopyTexture can write into it. Returns false
        /// if a batch is already open, which leaves the current CPU copy untouched.
        /// </summary>
        public bool StartCreatingTexture( )
        {
            if ( ImmediateMode )
            {
                return true;
            }
            if( creatingTexture )
            {
                return false;
            }
            megaData = new Color[ texture.Width * texture.Height ];
            texture.GetData<Color>( megaData );
            creatingTexture = true;
            return true;
        }

        /// <summary>
        /// Uploads the CPU copy in one SetData call and frees it. Returns false when no batch is
        /// open.
        /// </summary>
        public bool EndCreatingTexture( )
        {
            if ( ImmediateMode )
            {
                return true;
            }
            if( !creatingTexture )
            {
                return false;
            }
            
            texture.SetData<Color>( megaData );
            megaData = null;
            creatingTexture = false;
            
            return true;
        }

        /// <summary>
        /// Copies a texture into free sectors and records its UV rectangle. A null texture
        /// registers the plain color texture instead. Returns false if the texture is larger than
        /// the mega texture or no space is left. Adding the same texture again does nothing and
        /// returns true.
        /// </summary>
        public bool AddTexture(Texture2D texture)
        {
            if (ImmediateMode)
            {
                return true;
            }
            if (texture == null)
            {
                return AddPlainColorTexture();
            }
            else if (texture.Width > Width || texture.Height > Height)
            {
                return false; // Do not add the texture if it is bigger than the megatexture
            }

            if (infos.ContainsKey(texture)) // It is already added
            {
                return true;
            }

            // Find an empty place to add the texture
            int posX, posY;
            // CopyTexture writes into megaData, so a creation batch must be open, through
            // StartCreatingTexture or AutoCreation. Otherwise megaData is null and the copy
            // throws.
            if (!FindAndMarkEmptyPos(texture, out posX, out posY))
            {
                return false; // Not enough space to add the texture!
            }

            Profiler.Instance.StartProfiling("MegaTexture.AddTexture", Color.LightBlue);
            // We have found an empty pos to add the texture. Add the texture in this empty place
            CopyTexture(texture, posX, posY);

            // Add the texture to the structures
            AddTextureInfo(texture, posX, posY);
            Profiler.Instance.EndProfiling("MegaTexture.AddTexture");

            return true;
        }

        /// <summary>
        /// Builds one sector-sized texture with a 1-pixel transparent border and an opaque white
        /// inside. Later calls register it again if it is no longer registered.
        /// </summary>
        private bool AddPlainColorTexture()
        {
            if (plainColorTexture != null)
            {
                return AddTexture(plainColorTexture);
            }
            plainColorTexture = new Texture2D( graphics, sectorSize, sectorSize );
            Color[] textureData = new Color[sectorSize * sectorSize];
            for (int i = 0; i < textureData.Length; ++i)
            {
                textureData[i] = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
            }
            // The border keeps neighbouring sectors from bleeding into the white area when
            // sampled. With a sector size of 16 the white area is 14x14.
            for (int i = 1; i < sectorSize - 1; ++i)
            {
                for (int j = 1; j < sectorSize - 1; ++j)
                {
                    int pos = i * sectorSize + j;
                    textureData[pos] = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
                }
            }
            plainColorTexture.SetData<Color>( textureData );
            return AddTexture( plainColorTexture );
        }

        /// <summary>
        /// Stores position and size as fractions of the mega texture. A 64x32 texture placed at
        /// (128,0) in a 1024x512 texture gets pos (0.125,0) and size (0.0625,0.0625).
        /// </summary>
        private void AddTextureInfo(Texture2D origTexture, int posX, int posY)
        {
            float xUV = (float)posX / (float)texture.Width;
            float yUV = (float)posY / (float)texture.Height;
            float widthUV = (float)origTexture.Width / (float)texture.Width;
            float heightUV = (float)origTexture.Height / (float)texture.Height;

            TextureInfo info = new TextureInfo();
            info.origTexture = origTexture;
            info.pos = new Vector2( xUV, yUV );
            info.size = new Vector2( widthUV, heightUV );

            // Dictionary.Add throws on a duplicate key. AddTexture guards against this with its
            // ContainsKey check.
            infos.Add(origTexture, info);
        }

        /// <summary>
        /// Find an empty place where to put the texture. Mark all the sectors as used and returns the
        /// left up corner in the parameters x and y
        /// </summary>
        private bool FindAndMarkEmptyPos(Texture2D origTexture, out int x, out int y)
        {
            x = 0; y = 0;

            // Number of sectors needed by the texture
            int xSectors = ( origTexture.Width % sectorSize == 0 ) ? origTexture.Width / sectorSize : origTexture.Width / sectorSize + 1;
            int ySectors = ( origTexture.Height % sectorSize == 0 ) ? origTexture.Height / sectorSize : origTexture.Height / sectorSize + 1;

            // Search a place to put the texture
            bool successSearch = false;
            // First fit. The search scans columns, and each column top to bottom, so the leftmost
            // free column wins. The upper bound lets a texture that exactly fills the remaining
            // sectors still fit.
            for (int i = 0; !successSearch && i <= totalSectorsX - xSectors; ++i)
            {
                for (int j = 0; !successSearch && j <= totalSectorsY - ySectors; ++j)
                {
                    if (IsPlaceEmpty(i, j, xSectors, ySectors))
                    {
                        successSearch = true;
                        x = i;
                        y = j;
                    }
                }
            }

            // Found a place, mark it as used
            if (successSearch)
            {
                MarkPlaceUsed(x, y, xSectors, ySectors);
            }

            // Convert to pixels
            x *= sectorSize;
            y *= sectorSize;

            return successSearch;
        }

        private bool IsPlaceEmpty( int sectorX, int sectorY, int numSectorsX, int numSectorsY )
        {
            // A block that would run past the grid edge counts as occupied.
            if( sectorX+numSectorsX > totalSectorsX || sectorY+numSectorsY > totalSectorsY )
            {
                // Sector not valid!
                return false;
            }
            for (int i = sectorX; i < sectorX + numSectorsX; ++i)
            {
                for (int j = sectorY; j < sectorY + numSectorsY; ++j)
                {
                    if (usedSectors[i, j])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void MarkPlaceUsed(int sectorX, int sectorY, int numSectorsX, int numSectorsY)
        {
            for (int i = sectorX; i < sectorX + numSectorsX; ++i)
            {
                for (int j = sectorY; j < sectorY + numSectorsY; ++j)
                {
                    usedSectors[i, j] = true;
                }
            }
        }

        private void CopyTexture(Texture2D origTexture, int x, int y)
        {
            Profiler.Instance.StartProfiling("MegaTexture.CopyTexture", Color.LightBlue);
            int width = origTexture.Width;
            int height = origTexture.Height;
            int totalWidth = this.texture.Width;
            int totalHeight = this.texture.Height;

            Color[] colorData = new Color[width * height];
            origTexture.GetData<Color>(colorData);

            // Copy texture data
            for (int j = 0; j < height; ++j)
            {
                for (int i = 0; i < width; ++i)
                {
                    int originPos = j * width + i;
                    // The row stride is the full mega texture width, so each source row lands in
                    // its own row of the mega texture.
                    int copyPos = (y + j) * totalWidth + (x + i);
                    megaData[copyPos] = colorData[originPos];
                }
            }

            // In AutoCreation the whole texture is uploaded after every copy, so each add costs
            // one full-texture upload.
            if (autoCreation)
            {
                texture.SetData<Color>(megaData);
            }

            colorData = null;
            Profiler.Instance.EndProfiling("MegaTexture.CopyTexture");
        }

        public bool ValidTexture(Texture2D origTexture)
        {
            if (origTexture == null)
            {
                return false;
            }
            return infos.ContainsKey(origTexture);
        }

        public virtual Vector2 TransformUV( Texture2D origTexture, Vector2 uv )
        {
            // UV is always from 0 to 1. Without taking into account the origin texture size, the UV coords
            // are transformed into the UV coords in the MegaTexture. We need to get rid of that extra transformation.
            // In order to do that, we must first get rid of the UV-TextureSize transformation.
            Vector2 retUV = uv;
            // Insets the UV by one texel on each side before mapping. With a 16-pixel texture, u=0
            // becomes 1/16 and u=1 becomes 15/16, which skips the border texels.
            float texUVToOrigTextureSizeX = origTexture != null ? 1.0f / origTexture.Width : 0.0f;
            float texUVToOrigTextureSizeY = origTexture != null ? 1.0f / origTexture.Height : 0.0f;
            retUV.X = (1.0f - 2.0f * texUVToOrigTextureSizeX) * uv.X + texUVToOrigTextureSizeX;
            retUV.Y = (1.0f - 2.0f * texUVToOrigTextureSizeY) * uv.Y + texUVToOrigTextureSizeY;

            TextureInfo info = null;
            // A null texture, or the plain color texture itself, maps to the centre of the plain
            // color block, so every vertex samples the opaque white inside. If the plain color
            // texture is not registered, the inset UV is returned unchanged.
            if (origTexture == plainColorTexture || origTexture == null)
            {
                if(plainColorTexture != null && infos.TryGetValue(plainColorTexture, out info))
                {
                    retUV.X = info.pos.X + 0.5f * info.size.X;
                    retUV.Y = info.pos.Y + 0.5f * info.size.Y;
                }
            }
            else if (infos.TryGetValue(origTexture, out info)) // Transform the UV space to the megaTexture space
            {
                retUV.X = info.pos.X + retUV.X * info.size.X;
                retUV.Y = info.pos.Y + retUV.Y * info.size.Y;
            }

            return retUV;
        }
    }
}
