// Stand-in for Unity's rendering, audio and animation components: plain holders of the values the
// code sets and reads. Nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Shader.Find always returns a new shader under the given name, unlike Unity, which gives null
    /// when no shader by that name exists.
    /// </summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) { int id; if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1; return id; }
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> props = new Dictionary<int, object>();
        public Shader shader;
        public Material() { }
        public Material(Material source) { if (source != null) { color = source.color; mainTexture = source.mainTexture; shader = source.shader; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; } }
        public Material(Shader shader) { this.shader = shader; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        private T Get<T>(int id, T d) { object v; return props.TryGetValue(id, out v) && v is T t ? t : d; }
        public void SetColor(string n, Color c) { props[Shader.PropertyToID(n)] = c; }
        public void SetColor(int id, Color c) { props[id] = c; }
        public Color GetColor(string n) { return Get(Shader.PropertyToID(n), Color.white); }
        public Color GetColor(int id) { return Get(id, Color.white); }
        public void SetFloat(string n, float f) { props[Shader.PropertyToID(n)] = f; }
        public void SetFloat(int id, float f) { props[id] = f; }
        public float GetFloat(string n) { return Get(Shader.PropertyToID(n), 0f); }
        public float GetFloat(int id) { return Get(id, 0f); }
        public void SetTexture(string n, Texture t) { props[Shader.PropertyToID(n)] = t; }
        public void SetTexture(int id, Texture t) { props[id] = t; }
        public Texture GetTexture(string n) { return Get<Texture>(Shader.PropertyToID(n), null); }
        public Texture GetTexture(int id) { return Get<Texture>(id, null); }
        public void SetVector(string n, Vector4 v) { props[Shader.PropertyToID(n)] = v; }
        public void SetVector(int id, Vector4 v) { props[id] = v; }
        /// <summary>
        /// Always true in this stub, unlike Unity, which gives false for a property the material's
        /// shader lacks.
        /// </summary>
        public bool HasProperty(string n) { return true; }
        public bool HasProperty(int id) { return true; }
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>A texture keeps the bytes it is given (a blank placeholder when none).</summary>
    public class Texture2D : Texture
    {
        public byte[] data = new byte[0];
        public TextureFormat format;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
        /// <summary>
        /// The bytes are kept as given, without decoding, and width and height stay unchanged,
        /// unlike Unity, which decodes PNG or JPG data and resizes the texture to the image.
        /// </summary>
        public bool LoadImage(byte[] bytes) { if (bytes == null || bytes.Length == 0) return false; data = bytes; return true; }
        public void ReadPixels(Rect source, int destX, int destY) { data = new byte[(int)(source.width * source.height) * 3]; }
        public void Apply() { }
        /// <summary>
        /// Returns the stored bytes unchanged rather than PNG data. EncodeToJPG and
        /// GetRawTextureData below do the same.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }
        public byte[] GetRawTextureData() { return data; }
        public byte[] EncodeToJPG() { return data; }
        public void SetPixel(int x, int y, Color c) { }
        /// <summary>
        /// Always white, whatever was loaded or set, unlike Unity, which reads the texture's pixel.
        /// </summary>
        public Color GetPixel(int x, int y) { return Color.white; }
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4); } }
    }
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D t, byte[] data, bool markNonReadable) { return t.LoadImage(data); }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public void Release() { }
        public bool Create() { return true; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// A fixed 100 pixels per unit, centred at zero with the pivot ignored, unlike Unity, which
        /// uses the sprite's pixelsPerUnit and pivot.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "sprite" }; }
        /// <summary>
        /// pixelsPerUnit is ignored here.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }

    public class Renderer : Component
    {
        private Material[] _materials = { new Material() };
        public bool enabled { get; set; } = true;
        public Material material { get { return _materials.Length > 0 ? _materials[0] : null; } set { _materials = new[] { value }; } }
        /// <summary>
        /// The same material as the material property, unlike Unity, where reading material gives
        /// the renderer its own copy while sharedMaterial does not.
        /// </summary>
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return _materials; } set { _materials = value; } }
        public Material[] sharedMaterials { get { return _materials; } set { _materials = value; } }
        /// <summary>
        /// Only enabled and active here, unlike Unity, where isVisible means some camera is drawing
        /// the renderer.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        /// <summary>The mesh's box (a unit cube without a mesh filter), scaled as the object is.</summary>
        public Bounds bounds { get { MeshFilter filter = GetComponent<MeshFilter>(); return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds.size : Vector3.one)); } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; }
        public bool receiveShadows { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
        public Vector2 size;
    }
    public class TrailRenderer : Renderer
    {
        public float time = 1, startWidth, endWidth;
        public Color startColor, endColor;
        public bool emitting = true;
        public void Clear() { }
    }
    public class LineRenderer : Renderer
    {
        public int positionCount;
        public float startWidth, endWidth;
        public Color startColor, endColor;
        private readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
        public void SetPosition(int i, Vector3 p) { positions[i] = p; }
        public Vector3 GetPosition(int i) { Vector3 p; positions.TryGetValue(i, out p); return p; }
    }
    public class Mesh : Object { public Vector3[] vertices = new Vector3[0]; public Bounds bounds; }
    public class MeshFilter : Component { public Mesh mesh = new Mesh(), sharedMesh; }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Intersects(Bounds b) { return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z; }
        public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }
    public class Camera : Behaviour
    {
        public static Camera main { get { return (Camera)FindObjectsOfType(typeof(Camera)).FirstOrDefaultTagged(); } }
        public float fieldOfView = 60, orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000, depth, aspect = 9f / 16f;
        public bool orthographic;
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public DepthTextureMode depthTextureMode;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public void Render() { }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            float z = Mathf.Max(local.z, 0.01f), h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z * 2;
            // Always perspective, with the depth floored at 0.01 and the aspect taken from Screen
            // rather than the aspect field, unlike Unity, which also handles orthographic cameras.
            return new Vector3((local.x / (h * Screen.width / Screen.height) + 0.5f) * Screen.width, (local.y / h + 0.5f) * Screen.height, local.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float z = s.z, h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z * 2;
            return transform.TransformPoint(new Vector3((s.x / Screen.width - 0.5f) * h * Screen.width / Screen.height, (s.y / Screen.height - 0.5f) * h, z));
        }
        public Ray ScreenPointToRay(Vector3 s) { Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1)); return new Ray(transform.position, far - transform.position); }
    }
    internal static class CameraSelect
    {
        public static Object FirstOrDefaultTagged(this Object[] cams)
        {
            foreach (Object c in cams) if (((Camera)c).CompareTag("MainCamera")) return c;
            return null;
        }
    }
    public class Skybox : Behaviour { public Material material; }
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
    }
    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1; }
    public class Flare : Object { }
    public static class Graphics { public static void Blit(Texture s, RenderTexture d) { } }
    public static class ScreenCapture
    {
        /// <summary>
        /// The texture has the screen's size but holds only 48 zero bytes (4 × 4 × 3), not the
        /// rendered screen.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture() { var t = new Texture2D(Screen.width, Screen.height); t.ReadPixels(new Rect(0, 0, 4, 4), 0, 0); return t; }
        /// <summary>
        /// Writes 16 zero bytes under persistentDataPath instead of a PNG of the screen.
        /// </summary>
        public static void CaptureScreenshot(string path) { System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, path), new byte[16]); }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public bool isEmitting { get { return isPlaying; } }
        public float duration = 1;
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public Color startColorValue = Color.white;
        public bool emissionEnabled = true;
        public float simulationSpeedValue = 1;
        public void Play() { Play(true); }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { isPlaying = false; }
        /// <summary>
        /// Pause also makes isStopped true here, unlike Unity, where a paused system is not
        /// stopped.
        /// </summary>
        public void Pause() { isPlaying = false; }
        public void Clear() { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get { return ps.startColorValue; } set { ps.startColorValue = value.color; } }
            public float simulationSpeed { get { return ps.simulationSpeedValue; } set { ps.simulationSpeedValue = value; } }
            public float duration { get { return ps.duration; } }
            /// <summary>
            /// A plain property on a struct built anew by each main call, so a value set here is
            /// lost, unlike Unity, where it writes through to the system.
            /// </summary>
            public bool loop { get; set; }
        }
        public struct EmissionModule
        {
            private readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
        }
    }

    public class ParticleSystemRenderer : Renderer { public Material trailMaterial = new Material(); }

    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { public float length = 1; }
    public struct AnimatorStateInfo { public float normalizedTime, length; public int shortNameHash, fullPathHash; public bool IsName(string n) { return false; } }
    /// <summary>Keeps the parameters and the last state asked for.</summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly List<string> triggers = new List<string>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public bool applyRootMotion;
        public string currentState;
        public void SetTrigger(string n) { triggers.Add(n); }
        public void SetTrigger(int id) { triggers.Add(id.ToString()); }
        public void ResetTrigger(string n) { triggers.Remove(n); }
        public void SetBool(string n, bool v) { parameters[n] = v; }
        public bool GetBool(string n) { object v; return parameters.TryGetValue(n, out v) && (bool)v; }
        public void SetFloat(string n, float v) { parameters[n] = v; }
        public float GetFloat(string n) { object v; return parameters.TryGetValue(n, out v) ? (float)v : 0; }
        public void SetInteger(string n, int v) { parameters[n] = v; }
        public int GetInteger(string n) { object v; return parameters.TryGetValue(n, out v) ? (int)v : 0; }
        public void Play(string state) { currentState = state; }
        public void Play(string state, int layer) { currentState = state; }
        public void Play(string state, int layer, float t) { currentState = state; }
        public void Play(int stateHash) { currentState = stateHash.ToString(); }
        public void CrossFade(string state, float t) { currentState = state; }
        public void Rebind() { }
        /// <summary>
        /// Always reports a finished state (normalizedTime 1, length 1), unlike Unity, which
        /// reports the layer's real state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { normalizedTime = 1, length = 1 }; }
        /// <summary>
        /// Uses string.GetHashCode, so the numbers differ from Unity's hashes.
        /// </summary>
        public static int StringToHash(string n) { return n.GetHashCode(); }
    }
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string n) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object { public float length; }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, time;
        public bool loop, mute, playOnAwake;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
    }
    public class AudioListener : Behaviour { public static float volume { get; set; } = 1; public static bool pause { get; set; } }
}

namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }
