// Stand-in for the engine's value types, assets and services (UnityEngine) that the scripts call:
// no renderer, audio or device; textures are blank placeholders of a size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes the size of a PNG image (its IHDR chunk); no pixels are kept.</summary>
        public bool LoadImage(byte[] data)
        {
            // Unlike Unity, which decodes PNG or JPG data into pixels, this stub accepts only PNG
            // data and reads just its width and height.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Animation : Behaviour
    {
        public string lastClip;
        public bool isPlaying;

        public bool Play()
        {
            // Unlike Unity, only a flag is set: nothing plays, and isPlaying stays true until Stop
            // is called.
            return isPlaying = true;
        }

        public bool Play(string animation)
        {
            lastClip = animation;
            return isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        /// <summary>
        /// Empty body: no sound is played, unlike Unity.
        /// </summary>
        public void Play()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>An int from min up to max, max excluded; min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    public static class Time
    {
        public static float time { get { return (float)Loop.now; } }
        public static float deltaTime { get { return Loop.frameTime; } }
        public static float timeSinceLevelLoad { get { return (float)(Loop.now - Loop.levelLoad); } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitUntil
    {
        public readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class AsyncOperation
    {
    }

    public class WWWForm
    {
        public readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = value;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "CardTable")).FullName; }
        }

        public static void Quit()
        {
            Loop.quit = true;
        }
    }

    public static class ScreenCapture
    {
        public const int screenWidth = 1280, screenHeight = 720;

        /// <summary>No renderer: writes a blank greyscale PNG of the screen's size; a relative name
        /// lands under persistentDataPath, as on a phone.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest))
            {
                zlib.Write(new byte[(screenWidth + 1) * screenHeight]);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { 0, 0, screenWidth >> 8, screenWidth & 255, 0, 0, screenHeight >> 8, screenHeight & 255, 8, 0, 0, 0, 0 });
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), png.ToArray());
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                body[i] = (byte)type[i];
            }
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            BigEndian(png, (uint)data.Length);
            png.Write(body);
            BigEndian(png, ~crc);
        }

        static void BigEndian(Stream stream, uint value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class ScrollRect : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static string loadedScene;

        /// <summary>Destroys the scene's objects (OnDisable, OnDestroy) and names the new scene.</summary>
        public static void LoadScene(string sceneName)
        {
            // Unlike Unity, which finishes loading a scene in a later frame, this stub destroys
            // the old objects at once and creates none.
            Loop.DestroyAll();
            loadedScene = sceneName;
            Loop.levelLoad = Loop.now;
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    /// <summary>Hands the form to the game's web service stand-in in this process.</summary>
    public class UnityWebRequest : System.IDisposable
    {
        public string url;
        public WWWForm form;
        public bool isNetworkError, isHttpError;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Post(string uri, WWWForm postData)
        {
            return new UnityWebRequest { url = uri, form = postData };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unlike Unity's request, which finishes over later frames, this stub gets its answer
            // at once; isNetworkError is never set.
            var answer = WebService.Answer(url, form.fields);
            isHttpError = answer.status != 200;
            error = isHttpError ? "HTTP/1.1 " + answer.status : null;
            downloadHandler.text = answer.text;
            return new UnityWebRequestAsyncOperation();
        }

        /// <summary>The engine frees the request's native buffers here; this one holds none.</summary>
        public void Dispose()
        {
        }
    }
}
