/*
 * Blurs a texture's colours on the CPU into a target texture of the same size, reading pixels with
 * GetData and writing them with SetData. BlurTexture convolves each pixel with a square Gaussian
 * kernel built by GenerateGaussianMatrix, whose half-width is the radius rounded up.
 * BlurTextureFast applies a fixed weighted 3×3 kernel to the inner pixels and copies the one-pixel
 * border unchanged. Both methods return without writing anything when the sizes differ. The output
 * colours are built from RGB only, so they come out opaque.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Shared.Utils;

namespace Graphics {
    public class BlurEffect {
        public static void BlurTexture(Texture2D source, Texture2D target, float radius) {
            // When the sizes differ, the method returns quietly and the target keeps its previous
            // contents.
            if (source.Width != target.Width || source.Height != target.Height)
                return;

#region Settings
            int w = source.Width;
            int h = source.Height;
            int size = w * h;
            Color[] colorMap = new Color[size];
            Color[] newColorMap = new Color[size];
            source.GetData<Color>(colorMap);

            // Set by GenerateGaussianMatrix. The kernel then spans (2 × gaussianRadius + 1) texels
            // on each side.
            int gaussianRadius = 0;            
            float[,] gaussianMatrix = GenerateGaussianMatrix(radius, out gaussianRadius);
#endregion
#region Convolution
            for (int j = 0; j < h; ++j) {
                for (int i = 0; i < w; ++i) {
                    Vector3 color = new Vector3(0.0f, 0.0f, 0.0f);
                    // The window is clipped to the texture, and the weights are not rescaled.
                    // Pixels near an edge therefore sum fewer weights than inner pixels do.
                    for (int y = Math.Max(0, j - gaussianRadius); y < Math.Min(h, j + gaussianRadius + 1); ++y) {
                        for (int x = Math.Max(0, i - gaussianRadius); x < Math.Min(w, i + gaussianRadius + 1); ++x) {
                            // Converts a texel offset into a kernel index. x = i − r maps to 0,
                            // and x = i maps to the centre, r.
                            int gaussianIndexX = x - i + gaussianRadius;
                            int gaussianIndexY = y - j + gaussianRadius;
                            int index = y * w + x;
                            Vector3 texColor = colorMap[index].ToVector3();
                            float factor = gaussianMatrix[gaussianIndexX, gaussianIndexY];                            
                            color += factor * texColor;
                        }
                    }
                    // The weighted sum can exceed 1, so each channel is clamped before it is
                    // packed into a Color.
                    color.X = MathHelper.Clamp(color.X, 0.0f, 1.0f);
                    color.Y = MathHelper.Clamp(color.Y, 0.0f, 1.0f);
                    color.Z = MathHelper.Clamp(color.Z, 0.0f, 1.0f);
                    int dstIndex = j * w + i;
                    newColorMap[dstIndex] = new Color(color);
                }
            }
#endregion
            target.SetData<Color>(newColorMap);
        }

        public static float[,] GenerateGaussianMatrix(float radius, out int gaussianRadius) {
            // Example: a radius of 1.5 gives gaussianRadius 2, which makes a 5×5 matrix with sigma
            // = max(0.4, 0.5) = 0.5. The floor on sigma of 0.4 stops the kernel from collapsing
            // for very small radii.
            gaussianRadius = (int) Math.Ceiling(radius);
            float[,] mat = new float[2 * gaussianRadius + 1, 2 * gaussianRadius + 1];
            double sigma = Math.Max(0.4, radius / 3.0);
            for (int i = -gaussianRadius; i <= gaussianRadius; ++i) {
                int ii = i + gaussianRadius;
                for (int j = -gaussianRadius; j <= gaussianRadius; ++j) {
                    int jj = j + gaussianRadius;                    
                    // Samples the 2D Gaussian 1/(2πσ²) · exp(−(i² + j²)/(2σ²)). The value is
                    // symmetric in i and j, so storing it at [jj, ii] rather than [ii, jj] gives
                    // the same matrix.
                    double factor = 1.0 / (2 * sigma * sigma);
                    double norm = factor / Math.PI;
                    double exps = j * j + i * i;
                    double expf = -exps * factor;
                    double exp = Math.Exp(expf);
                    double gauss = norm * exp;
                    mat[jj, ii] = (float) gauss;
                }
            }
            return mat;
        }

        public static void BlurTextureFast(Texture2D source, Texture2D target) {
            if (source.Width != target.Width || source.Height != target.Height)
                return;

            int w = source.Width;
            int h = source.Height;
            int size = w * h;
            Color[] colorMap = new Color[size];
            Color[] newColorMap = new Color[size];
            source.GetData<Color>(colorMap);
            // Copies the top and bottom rows straight across, because the 3×3 kernel below only
            // reaches the inner pixels.
            for (int i = 0; i < w; ++i) {
                int index = (h - 1) * w + i;
                newColorMap[i] = colorMap[i];
                newColorMap[index] = colorMap[index];
            }

            // Copies the left and right columns in the same way.
            for (int j = 0; j < h; ++j) {
                int index = j * w;
                int index2 = index + w - 1;
                newColorMap[index] = colorMap[index];
                newColorMap[index2] = colorMap[index2];
            }

            // Centre-weighted kernel in row-major order. The nine weights add up to 1, so overall
            // brightness is kept.
            float[] pattern = new float[] {
                0.071428575f, 0.11904762f, 0.071428575f,
                0.11904762f, 0.23809524f, 0.11904762f,
                0.071428575f, 0.11904762f, 0.071428575f
            };

            // Offsets into the flat row-major array for each neighbour, in the same order as
            // pattern. For example, −w − 1 is the pixel up and to the left.
            int[] offset = new int[] {
                -w - 1, -w, -w + 1,
                -1, 0, 1,
                w - 1, w, w + 1
            };

            // Starting at 1 and stopping before the last row and column keeps every offset inside
            // the array. A texture with fewer than 3 rows or columns gets only the border copy.
            for (int j = 1; j < h - 1; ++j) {                
                for (int i = 1; i < w - 1; ++i) {
                    int index = j * w + i;
                    Vector3 color = new Vector3(0.0f, 0.0f, 0.0f);
                    for (int k = 0; k < 9; ++k) {
                        color += pattern[k] * colorMap[index + offset[k]].ToVector3();
                    }
                    newColorMap[index] = new Color(color);
                }
            }

            target.SetData<Color>(newColorMap);
        }
    }
}
