/*
 * Reads an asset list, drops '#' comments and blank lines, and for each entry writes a placeholder
 * MonoGame asset under the output folder. Textures become a solid colour chosen by hashing the
 * name, sounds become a short silent PCM clip, and songs become an .xnb that names an Ogg file
 * written by OggVorbis.WriteSilence. Every .xnb goes through WriteXnb, which builds the body in
 * memory first so the header can carry the total file size. Main returns 1 on a wrong argument
 * count or an unknown kind, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the game's blank placeholder assets as MonoGame .xnb files: one plain-colour
    /// Texture2D (SurfaceFormat.Color, one level) per texture, a little PCM silence per sound
    /// effect, and per song an .xnb naming a silent Ogg Vorbis file written beside it.
    /// Usage: ContentBuilder &lt;list file&gt; &lt;output Content folder&gt;
    /// List lines: "texture Name WxH", "sound Name", "song Name"; '#' starts a comment.
    /// </summary>
    public static class Program
    {
        #region Constants

        const int SoundSampleRate = 22050;
        /// <summary>
        /// 22050 / 10 = 2205 samples, a tenth of a second of audio.
        /// </summary>
        const int SoundSamples = SoundSampleRate / 10;
        const int SongSampleRate = 22050;
        /// <summary>
        /// 22050 / 128 + 1 = 172 + 1 = 173 packets passed to OggVorbis.WriteSilence.
        /// </summary>
        const int SongPackets = SongSampleRate / 128 + 1;

        const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader";
        const string SoundEffectReader = "Microsoft.Xna.Framework.Content.SoundEffectReader";
        const string SongReader = "Microsoft.Xna.Framework.Content.SongReader";
        const string Int32Reader = "Microsoft.Xna.Framework.Content.Int32Reader";

        #endregion

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ContentBuilder <list file> <output Content folder>");
                return 1;
            }

            int lineNo = 0;
            int count = 0;
            foreach (string rawLine in File.ReadAllLines(args[0]))
            {
                lineNo++;
                // Only the text before the first '#' is kept, so "sound Hit # loud" becomes "sound
                // Hit".
                string line = rawLine.Split('#')[0].Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                // A null separator splits on any whitespace, and RemoveEmptyEntries collapses runs
                // of it. A line holding only a kind leaves parts[1] missing, so the next line
                // throws.
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                string name = parts[1];
                // Backslashes become '/', so a name like "Sprites\Player" lands in a nested
                // folder. The name also seeds ColorOf.
                string path = Path.Combine(args[1], name.Replace('\\', '/'));
                Directory.CreateDirectory(Path.GetDirectoryName(path));

                switch (parts[0])
                {
                    case "texture":
                        // "32x16" splits into "32" and "16"; int.Parse throws on anything
                        // malformed.
                        string[] size = parts[2].Split('x');
                        WriteTexture(path + ".xnb", int.Parse(size[0]), int.Parse(size[1]), ColorOf(name));
                        break;
                    case "sound":
                        WriteSound(path + ".xnb");
                        break;
                    case "song":
                        // The path is passed without an extension because WriteSong appends both
                        // ".ogg" and ".xnb".
                        WriteSong(path);
                        break;
                    default:
                        Console.Error.WriteLine(args[0] + "(" + lineNo + "): unknown kind " + parts[0]);
                        return 1;
                }
                count++;
            }

            Console.WriteLine("ContentBuilder: " + count + " placeholder assets written to " + args[1]);
            return 0;
        }

        #region XNB

        /// <summary>
        /// Writes an uncompressed .xnb for DesktopGL: header, type readers, no shared resources,
        /// then the primary object read by the first reader.
        /// </summary>
        static void WriteXnb(string path, string[] readers, Action<BinaryWriter> writeObject)
        {
            using (MemoryStream body = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(body, Encoding.UTF8))
            {
                // Each reader entry is its type name followed by a version int of 0.
                writer.Write7BitEncodedInt(readers.Length);
                foreach (string reader in readers)
                {
                    writer.Write(reader);
                    writer.Write(0);
                }
                // This is the shared resource count. The 1 that follows is the primary object's
                // type id, which is the reader index plus one, since 0 means null.
                writer.Write7BitEncodedInt(0);
                writer.Write7BitEncodedInt(1);
                writeObject(writer);
                // Flushing makes body.Length include everything buffered before the header uses
                // it.
                writer.Flush();

                using (BinaryWriter file = new BinaryWriter(File.Create(path)))
                {
                    // The 'd' targets DesktopGL, version 5, flags 0 (uncompressed). The size
                    // counts the 10 header bytes: 4 magic, 2 single bytes and this 4-byte length.
                    file.Write(Encoding.ASCII.GetBytes("XNBd"));
                    file.Write((byte)5);
                    file.Write((byte)0);
                    file.Write((uint)(10 + body.Length));
                    file.Write(body.ToArray());
                }
            }
        }

        static void WriteTexture(string path, int width, int height, byte[] rgba)
        {
            WriteXnb(path, new[] { Texture2DReader }, writer =>
            {
                writer.Write(0);                // SurfaceFormat.Color
                writer.Write((uint)width);
                writer.Write((uint)height);
                writer.Write(1u);               // mip levels
                // This is the byte size of level 0, for example 32x16 gives 2048.
                writer.Write((uint)(width * height * 4));
                for (int i = 0; i < width * height; i++)
                {
                    // The same four RGBA bytes are repeated for every pixel.
                    writer.Write(rgba);
                }
            });
        }

        static void WriteSound(string path)
        {
            WriteXnb(path, new[] { SoundEffectReader }, writer =>
            {
                // WAVEFORMATEX: PCM, mono, 16 bits
                writer.Write(18);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(SoundSampleRate);
                // The average bytes per second is rate times 2 for mono 16-bit, and the block
                // align is 2.
                writer.Write(SoundSampleRate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write((short)0);
                // This is the data length in bytes, 4410, filled with zeros, which is silence.
                writer.Write(SoundSamples * 2);
                writer.Write(new byte[SoundSamples * 2]);
                writer.Write(0);                // loop start
                writer.Write(SoundSamples);     // loop length
                // The duration in ms is 2205 * 1000 / 22050 = 100.
                writer.Write(SoundSamples * 1000 / SoundSampleRate);
            });
        }

        static void WriteSong(string path)
        {
            string oggName = Path.GetFileName(path) + ".ogg";
            int samples = OggVorbis.WriteSilence(path + ".ogg", SongSampleRate, SongPackets);
            WriteXnb(path + ".xnb", new[] { SongReader, Int32Reader }, writer =>
            {
                // Only the file name is stored, so the Ogg is looked up beside the .xnb.
                writer.Write(oggName);
                // 2 is the type id of Int32Reader, which is reader index 1 plus one.
                writer.Write7BitEncodedInt(2);  // Int32Reader
                // Multiplying in long keeps samples * 1000 from overflowing int before the
                // division.
                writer.Write((int)(samples * 1000L / SongSampleRate));
            });
        }

        /// <summary>
        /// A plain opaque colour that stays the same for a name from build to build.
        /// </summary>
        static byte[] ColorOf(string name)
        {
            // These are the 32-bit FNV-1a offset basis and prime, and uint multiplication wraps.
            uint hash = 2166136261;
            foreach (char c in name)
            {
                hash = (hash ^ c) * 16777619;
            }
            // Each channel takes 7 bits of a hash byte plus 64, giving 64..191 so colours are
            // never near black or white. Alpha is 255.
            return new byte[] { (byte)(64 + (hash & 0x7F)), (byte)(64 + ((hash >> 8) & 0x7F)), (byte)(64 + ((hash >> 16) & 0x7F)), 255 };
        }

        #endregion
    }
}
