// Stand-in for the WavUtility script: AudioClip to 16-bit PCM WAV bytes and back.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class WavUtility
{
    public static byte[] FromAudioClip(AudioClip clip)
    {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            int dataSize = clip.data.Length * 2;
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)clip.channels);
            writer.Write(clip.frequency);
            writer.Write(clip.frequency * clip.channels * 2);
            writer.Write((short)(clip.channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);
            foreach (float sample in clip.data)
                writer.Write((short)(Math.Clamp(sample, -1f, 1f) * short.MaxValue));
            writer.Flush();
            return stream.ToArray();
        }
    }

    // offsetSamples: how many samples at the start are left out
    public static AudioClip ToAudioClip(byte[] fileBytes, int offsetSamples = 0, string name = "wav")
    {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(fileBytes)))
        {
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                throw new InvalidDataException("not a WAV file");
            reader.ReadBytes(8);
            int channels = 1, frequency = 44100;
            while (true)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                if (chunk == "fmt ")
                {
                    byte[] fmt = reader.ReadBytes(size);
                    channels = BitConverter.ToInt16(fmt, 2);
                    frequency = BitConverter.ToInt32(fmt, 4);
                }
                else if (chunk == "data")
                {
                    int start = Math.Min(offsetSamples * channels, size / 2);
                    reader.ReadBytes(start * 2);
                    float[] data = new float[size / 2 - start];
                    for (int i = 0; i < data.Length; i++)
                        data[i] = reader.ReadInt16() / (float)short.MaxValue;
                    return new AudioClip(name, data, channels, frequency);
                }
                else
                    reader.ReadBytes(size);
            }
        }
    }
}
