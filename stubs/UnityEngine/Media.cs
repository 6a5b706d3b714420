// Stand-in for Unity's textures, audio and UnityWebRequest on local files (StbImageSharp, StbImageWriteSharp, NLayer do the decoding).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] rgba;

        public Texture2D(int _width, int _height)
        {
            width = _width;
            height = _height;
            rgba = new byte[_width * _height * 4];
        }

        // PNG or JPEG
        public bool LoadImage(byte[] data)
        {
            try
            {
                StbImageSharp.ImageResult image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                rgba = image.Data;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream png = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
                return png.ToArray();
            }
        }
    }

    public enum AudioType { MPEG }

    public class AudioClip : Object
    {
        internal float[] data;
        public int channels { get; internal set; }
        public int frequency { get; internal set; }
        public int samples => data.Length / channels;
        public float length => (float)samples / frequency;

        internal AudioClip(string _name, float[] _data, int _channels, int _frequency)
        {
            name = _name;
            data = _data;
            channels = _channels;
            frequency = _frequency;
        }
    }

    // The sound device's stand-in prints what it plays
    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        /// <summary>
        /// Only prints a line and plays no sound, and volume changes nothing but the printed text;
        /// Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
                Console.WriteLine("PlayOneShot was called with a null AudioClip.");
            else
                Console.WriteLine($"[sound] {name} plays \"{clip.name}\" ({clip.length:0.##} s) at volume {volume:0.##}");
        }

        public void Stop() => Console.WriteLine($"[sound] {name} stops");
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public override bool isDone => task.IsCompleted;
    }

    // Reads a local file; a missing or unreadable file is a ConnectionError
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        internal object content;
        string path;
        Func<byte[], object> decode;

        internal UnityWebRequest(string _path, Func<byte[], object> _decode)
        {
            // Only local files are read: any other uri, such as http, is taken as a file path,
            // unlike Unity, which downloads it.
            path = _path.StartsWith("file://") ? _path.Substring(7) : _path;
            decode = _decode;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation
            {
                task = Task.Run(() =>
                {
                    try
                    {
                        content = decode(File.ReadAllBytes(path));
                        result = Result.Success;
                    }
                    catch (Exception e)
                    {
                        error = "Cannot read " + path + ": " + e.Message;
                        result = Result.ConnectionError;
                    }
                })
            };
        }

        /// <summary>
        /// Frees nothing; Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, bytes =>
            {
                Texture2D texture = new Texture2D(1, 1);
                if (!texture.LoadImage(bytes))
                    throw new InvalidDataException("not an image");
                return texture;
            });
        }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored and the bytes are always decoded as MPEG, where Unity picks the
        /// decoder by it.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, bytes =>
            {
                NLayer.MpegFile mp3 = new NLayer.MpegFile(new MemoryStream(bytes));
                List<float> samples = new List<float>();
                float[] buffer = new float[4096];
                int read;
                while ((read = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    samples.AddRange(new ArraySegment<float>(buffer, 0, read));
                if (samples.Count == 0)
                    throw new InvalidDataException("no MPEG audio");
                return new AudioClip(Path.GetFileNameWithoutExtension(uri), samples.ToArray(), mp3.Channels, mp3.SampleRate);
            });
        }
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) => (Texture2D)www.content;
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => (AudioClip)www.content;
    }
}
