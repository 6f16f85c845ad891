// Stand-in for UnityEngine's asset types and Resources: TextAsset (.txt), Sprite (.png, size
// read from the file), AudioClip (.wav, length read from the file) and prefabs (.layout files),
// loaded from Stubs.Runtime.AssetsRoot/Resources; plus the AudioSource, Camera and Canvas
// components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Stubs;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string text;

        public override string ToString()
        {
            return text;
        }
    }

    public class Sprite : Object
    {
        internal float width = 100, height = 100;
    }

    public class AudioClip : Object
    {
        internal float lengthValue;

        public float length { get { return lengthValue; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        double playEnd = -1;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public void Play()
        {
            playEnd = m_Clip == null ? -1 : Runtime.time + m_Clip.length;
        }

        /// <summary>For the host: playing from Play() until the clip's length has passed.</summary>
        public bool isPlaying { get { return m_Clip != null && Runtime.time < playEnd; } }
    }

    public class Camera : Behaviour
    {
        /// <summary>The Camera on the first active object tagged MainCamera.</summary>
        public static Camera main { get { return Runtime.MainCamera(); } }
    }

    public class Canvas : Behaviour
    {
    }

    public static class Resources
    {
        /// <summary>
        /// Only these four extensions are recognised, each paired with the type at the same index
        /// in kinds. Unity also loads .json, .bytes, .xml and similar files as TextAsset, and .mp3,
        /// .ogg and .aiff files as AudioClip; it keeps prefabs in .prefab files.
        /// </summary>
        static readonly string[] extensions = { ".txt", ".png", ".wav", ".layout" };
        static readonly Type[] kinds = { typeof(TextAsset), typeof(Sprite), typeof(AudioClip), typeof(GameObject) };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache()
        {
            cache.Clear();
        }

        static string Root { get { return Path.Combine(Runtime.AssetsRoot, "Resources"); } }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>Tries .txt, .png, .wav and .layout, in that order, among the kinds that fit type.</summary>
        public static Object Load(string path, Type type)
        {
            for (int i = 0; i < kinds.Length; i++)
            {
                if (!type.IsAssignableFrom(kinds[i])) continue;
                var file = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar) + extensions[i]);
                if (File.Exists(file)) return LoadFile(file, i);
            }
            return null;
        }

        /// <summary>Every fitting asset under the folder (subfolders included), in ordinal path order.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            var result = new List<Object>();
            if (!Directory.Exists(dir)) return result.ToArray();
            var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(string.CompareOrdinal);
            foreach (var file in files)
            {
                int i = Array.IndexOf(extensions, Path.GetExtension(file));
                if (i >= 0 && type.IsAssignableFrom(kinds[i])) result.Add(LoadFile(file, i));
            }
            return result.ToArray();
        }

        static Object LoadFile(string file, int kind)
        {
            Object o;
            if (cache.TryGetValue(file, out o) && o != null) return o;
            var name = Path.GetFileNameWithoutExtension(file);
            switch (kind)
            {
                case 0:
                    o = new TextAsset { text = File.ReadAllText(file, Encoding.UTF8) };
                    break;
                case 1:
                    o = ReadSprite(file);
                    break;
                case 2:
                    o = new AudioClip { lengthValue = ReadWavLength(file) };
                    break;
                default:
                    var roots = Layout.Load(file);
                    if (roots.Count == 0) throw new InvalidDataException("Empty prefab: " + file);
                    o = roots[0];
                    break;
            }
            o.name = name;
            cache[file] = o;
            return o;
        }

        static Sprite ReadSprite(string file)
        {
            var s = new Sprite();
            var b = new byte[24];
            using (var f = File.OpenRead(file))
            {
                if (f.Read(b, 0, 24) == 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                {
                    s.width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                    s.height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                }
            }
            return s;
        }

        /// <summary>The data chunk's size over the format's bytes per second.</summary>
        static float ReadWavLength(string file)
        {
            var b = File.ReadAllBytes(file);
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF") return 0;
            int byteRate = 0, pos = 12;
            while (pos + 8 <= b.Length)
            {
                var id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt " && pos + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, pos + 16);
                if (id == "data") return byteRate > 0 ? (float)size / byteRate : 0;
                pos += 8 + size + (size & 1);
            }
            return 0;
        }
    }
}
