// Stand-in for Unity's legacy WWW class, for local files only ("file://" URLs or plain paths): the file is read at once, so the
// request is done as soon as it is made. Images give textures of the file's real size (pixels are not decoded); audio gives a
// clip whose length comes from a WAV header, or 0 for other formats.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly string _path;

        public WWW(string url)
        {
            _path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                error = $"Unsupported URL (the stand-in reads local files only): {url}";
                return;
            }
            try
            {
                bytes = File.ReadAllBytes(_path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                error = $"Cannot read {_path}: {e.Message}";
            }
        }

        /// <summary>The file's contents; empty when the request failed.</summary>
        public byte[] bytes { get; } = new byte[0];

        /// <summary>Null on success, else why the file could not be read.</summary>
        public string error { get; }

        public bool isDone => true;

        public override bool keepWaiting => false;

        /// <summary>The stand-in holds no native request, so there is nothing to free.</summary>
        public void Dispose()
        {
        }

        /// <summary>A new texture of the image's size on each read; 8x8 when the data is not a PNG or JPEG, as Unity's "?" image.</summary>
        public Texture2D texture
        {
            get
            {
                ImageSize(bytes, out int width, out int height);
                return new Texture2D(width, height);
            }
        }

        /// <summary>Resizes the texture to the image's size (8x8 when the data is not a PNG or JPEG).</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            ImageSize(bytes, out int width, out int height);
            texture.Reinitialize(width, height);
            texture.Apply();
        }

        /// <summary>A clip named after the file; its length is read from a WAV header, else it is 0. Failed when the file is missing.</summary>
        public AudioClip GetAudioClip()
        {
            string name = Path.GetFileNameWithoutExtension(_path);
            if (WavFormat(bytes, out int samples, out int channels, out int frequency))
                return AudioClip.Create(name, samples, channels, frequency, false);
            return new AudioClip { name = name, loadState = error == null ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed };
        }

        static bool ImageSize(byte[] data, out int width, out int height)
        {
            width = height = 8;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                return Valid(BigEndian32(data, 16), BigEndian32(data, 20), ref width, ref height);
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;

            // JPEG: walk the segments up to the start-of-frame marker, which holds the height and width.
            int pos = 2;
            while (pos + 1 < data.Length)
            {
                if (data[pos] != 0xFF)
                {
                    pos++;
                    continue;
                }
                byte marker = data[pos + 1];
                if (marker == 0xFF)
                {
                    pos++;
                    continue;
                }
                pos += 2;
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8)) continue;
                if (marker == 0xD9 || marker == 0xDA || pos + 2 > data.Length) return false;
                int length = data[pos] << 8 | data[pos + 1];
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame && pos + 7 <= data.Length)
                    return Valid(data[pos + 5] << 8 | data[pos + 6], data[pos + 3] << 8 | data[pos + 4], ref width, ref height);
                pos += length;
            }
            return false;
        }

        static bool Valid(long w, long h, ref int width, ref int height)
        {
            if (w <= 0 || h <= 0 || w > 16384 || h > 16384) return false;
            width = (int)w;
            height = (int)h;
            return true;
        }

        /// <summary>Reads a RIFF/WAVE header: samples per channel, channels and sample rate of its data chunk.</summary>
        static bool WavFormat(byte[] data, out int samples, out int channels, out int frequency)
        {
            samples = channels = frequency = 0;
            int blockAlign = 0;
            if (data.Length < 12 || Tag(data, 0) != "RIFF" || Tag(data, 8) != "WAVE") return false;
            int pos = 12;
            while (pos + 8 <= data.Length)
            {
                string id = Tag(data, pos);
                long size = LittleEndian32(data, pos + 4);
                int body = pos + 8;
                if (id == "fmt " && body + 14 <= data.Length)
                {
                    channels = data[body + 2] | data[body + 3] << 8;
                    frequency = (int)LittleEndian32(data, body + 4);
                    blockAlign = data[body + 12] | data[body + 13] << 8;
                }
                else if (id == "data")
                {
                    if (channels <= 0 || frequency <= 0 || blockAlign <= 0) return false;
                    // A header written before the data was known may give a size past the end of the file.
                    long available = Math.Min(size, data.Length - body);
                    samples = (int)(available / blockAlign);
                    return samples > 0;
                }
                pos = (int)Math.Min(int.MaxValue, body + size + (size & 1));
            }
            return false;
        }

        static string Tag(byte[] data, int offset) =>
            new string(new[] { (char)data[offset], (char)data[offset + 1], (char)data[offset + 2], (char)data[offset + 3] });

        static long BigEndian32(byte[] data, int offset) =>
            (long)data[offset] << 24 | (long)data[offset + 1] << 16 | (long)data[offset + 2] << 8 | data[offset + 3];

        static long LittleEndian32(byte[] data, int offset) =>
            data[offset] | (long)data[offset + 1] << 8 | (long)data[offset + 2] << 16 | (long)data[offset + 3] << 24;
    }
}
