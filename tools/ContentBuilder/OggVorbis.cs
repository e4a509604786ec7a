using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// Writes a mono Ogg Vorbis stream of silence (Vorbis I): the three header packets and short
    /// audio packets whose only floor is marked unused, so every decoded sample is zero.
    /// </summary>
    public static class OggVorbis
    {
        #region Bit packing

        /// <summary>
        /// Vorbis packs fields least significant bit first.
        /// </summary>
        class BitWriter
        {
            readonly List<byte> bytes = new List<byte>();
            int bitCount;

            public void Write(uint value, int bits)
            {
                for (int i = 0; i < bits; i++)
                {
                    if (bitCount % 8 == 0)
                    {
                        bytes.Add(0);
                    }
                    bytes[bytes.Count - 1] |= (byte)(((value >> i) & 1) << (bitCount % 8));
                    bitCount++;
                }
            }

            public void WriteHeaderStart(int type)
            {
                Write((uint)type, 8);
                foreach (byte b in Encoding.ASCII.GetBytes("vorbis"))
                {
                    Write(b, 8);
                }
            }

            public byte[] ToArray()
            {
                return bytes.ToArray();
            }
        }

        #endregion

        #region Packets

        static byte[] IdentificationHeader(int sampleRate)
        {
            BitWriter w = new BitWriter();
            w.WriteHeaderStart(1);
            w.Write(0, 32);                     // vorbis_version
            w.Write(1, 8);                      // audio_channels
            w.Write((uint)sampleRate, 32);
            w.Write(0, 32);                     // bitrate_maximum
            w.Write(0, 32);                     // bitrate_nominal
            w.Write(0, 32);                     // bitrate_minimum
            w.Write(8, 4);                      // blocksize_0 = 256
            w.Write(11, 4);                     // blocksize_1 = 2048
            w.Write(1, 1);                      // framing
            return w.ToArray();
        }

        static byte[] CommentHeader()
        {
            byte[] vendor = Encoding.ASCII.GetBytes("EcoFish ContentBuilder");
            BitWriter w = new BitWriter();
            w.WriteHeaderStart(3);
            w.Write((uint)vendor.Length, 32);
            foreach (byte b in vendor)
            {
                w.Write(b, 8);
            }
            w.Write(0, 32);                     // user comments
            w.Write(1, 1);                      // framing
            return w.ToArray();
        }

        static byte[] SetupHeader()
        {
            BitWriter w = new BitWriter();
            w.WriteHeaderStart(5);

            // one codebook: 1 dimension, 2 entries of length 1, no lookup
            w.Write(0, 8);
            w.Write(0x564342, 24);
            w.Write(1, 16);
            w.Write(2, 24);
            w.Write(0, 1);                      // ordered
            w.Write(0, 1);                      // sparse
            w.Write(0, 5);                      // length 1
            w.Write(0, 5);                      // length 1
            w.Write(0, 4);                      // lookup type

            // one time-domain placeholder
            w.Write(0, 6);
            w.Write(0, 16);

            // one floor of type 1: one partition of class 0 (1 dimension, no books), X = 128
            w.Write(0, 6);
            w.Write(1, 16);
            w.Write(1, 5);                      // partitions
            w.Write(0, 4);                      // partition class
            w.Write(0, 3);                      // class dimensions - 1
            w.Write(0, 2);                      // class subclasses
            w.Write(0, 8);                      // subclass book + 1 (none)
            w.Write(0, 2);                      // multiplier - 1
            w.Write(8, 4);                      // rangebits
            w.Write(128, 8);                    // X

            // one residue of type 0, one classification, no cascade books
            w.Write(0, 6);
            w.Write(0, 16);
            w.Write(0, 24);                     // begin
            w.Write(128, 24);                   // end
            w.Write(31, 24);                    // partition size - 1
            w.Write(0, 6);                      // classifications - 1
            w.Write(0, 8);                      // classbook
            w.Write(0, 3);                      // cascade low bits
            w.Write(0, 1);                      // no high bits

            // one mapping of type 0: one submap, no coupling
            w.Write(0, 6);
            w.Write(0, 16);
            w.Write(0, 1);                      // submaps flag
            w.Write(0, 1);                      // coupling flag
            w.Write(0, 2);                      // reserved
            w.Write(0, 8);                      // time config (unused)
            w.Write(0, 8);                      // floor
            w.Write(0, 8);                      // residue

            // one mode: short blocks, mapping 0
            w.Write(0, 6);
            w.Write(0, 1);                      // blockflag
            w.Write(0, 16);                     // window type
            w.Write(0, 16);                     // transform type
            w.Write(0, 8);                      // mapping

            w.Write(1, 1);                      // framing
            return w.ToArray();
        }

        /// <summary>
        /// Audio packet: type 0, the only mode (0 bits), floor unused.
        /// </summary>
        static byte[] SilentAudioPacket()
        {
            BitWriter w = new BitWriter();
            w.Write(0, 1);
            w.Write(0, 1);
            return w.ToArray();
        }

        #endregion

        #region Ogg pages

        static readonly uint[] crcTable = CreateCrcTable();

        static uint[] CreateCrcTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint r = i << 24;
                for (int j = 0; j < 8; j++)
                {
                    r = (r & 0x80000000) != 0 ? (r << 1) ^ 0x04C11DB7 : r << 1;
                }
                table[i] = r;
            }
            return table;
        }

        static void WritePage(Stream output, byte headerType, long granule, int sequence, List<byte[]> packets)
        {
            List<byte> lacing = new List<byte>();
            List<byte> data = new List<byte>();
            foreach (byte[] packet in packets)
            {
                int left = packet.Length;
                while (left >= 255)
                {
                    lacing.Add(255);
                    left -= 255;
                }
                lacing.Add((byte)left);
                data.AddRange(packet);
            }

            MemoryStream page = new MemoryStream();
            BinaryWriter w = new BinaryWriter(page);
            w.Write(Encoding.ASCII.GetBytes("OggS"));
            w.Write((byte)0);
            w.Write(headerType);
            w.Write(granule);
            w.Write(0x45434F46);                // stream serial number
            w.Write(sequence);
            w.Write(0u);                        // CRC, filled in below
            w.Write((byte)lacing.Count);
            w.Write(lacing.ToArray());
            w.Write(data.ToArray());
            w.Flush();

            byte[] bytes = page.ToArray();
            uint crc = 0;
            foreach (byte b in bytes)
            {
                crc = (crc << 8) ^ crcTable[((crc >> 24) & 0xFF) ^ b];
            }
            BitConverter.GetBytes(crc).CopyTo(bytes, 22);
            output.Write(bytes, 0, bytes.Length);
        }

        #endregion

        /// <summary>
        /// Writes the file and returns its length in samples.
        /// </summary>
        public static int WriteSilence(string path, int sampleRate, int numPackets)
        {
            // The first short block only primes the overlap; each later one adds 128 samples.
            int samples = (numPackets - 1) * 128;
            List<byte[]> audio = new List<byte[]>();
            for (int i = 0; i < numPackets; i++)
            {
                audio.Add(SilentAudioPacket());
            }

            using (FileStream file = File.Create(path))
            {
                WritePage(file, 0x02, 0, 0, new List<byte[]> { IdentificationHeader(sampleRate) });
                WritePage(file, 0x00, 0, 1, new List<byte[]> { CommentHeader(), SetupHeader() });
                WritePage(file, 0x04, samples, 2, audio);
            }
            return samples;
        }
    }
}
