// Stand-in for the engine's rendering objects: they hold their settings and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get { return Player.FindMainCamera(); }
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, Vector4> s_globals = new Dictionary<string, Vector4>();

        /// <summary>
        /// Any name gives a shader here, made on first request and cached, so the result is never
        /// null; Unity's Shader.Find returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!s_shaders.TryGetValue(name, out Shader s))
            {
                s = new Shader { name = name };
                s_shaders[name] = s;
            }
            return s;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_globals[name] = value;
        }

        public static Vector4 GetGlobalVector(string name)
        {
            return s_globals.TryGetValue(name, out Vector4 v) ? v : new Vector4();
        }
    }

    public class Material : Object
    {
        private Shader m_shader = Shader.Find("Standard");
        private readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader)
        {
            if (shader != null) m_shader = shader;
        }

        public Material(Material source)
        {
            m_shader = source.m_shader;
            foreach (var kv in source.m_vectors) m_vectors[kv.Key] = kv.Value;
        }

        public Shader shader
        {
            get { return m_shader; }
            set { if (value != null) m_shader = value; }
        }

        public void SetVector(string name, Vector4 value)
        {
            m_vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            return m_vectors.TryGetValue(name, out Vector4 v) ? v : new Vector4();
        }
    }

    public class Renderer : Component
    {
        private Material m_material;
        public bool enabled = true;
        public Material sharedMaterial = new Material((Shader)null);

        // The renderer's own copy of its shared material, made on first use.
        public Material material
        {
            get
            {
                // In Unity, reading material also makes sharedMaterial return the new copy; here
                // sharedMaterial keeps the material it already held.
                if (m_material == null) m_material = new Material(sharedMaterial);
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        private LOD[] m_lods = new LOD[0];

        public void SetLODs(LOD[] lods)
        {
            m_lods = (LOD[])lods.Clone();
        }

        public LOD[] GetLODs()
        {
            return (LOD[])m_lods.Clone();
        }
    }

    // Draws nothing: there is no scene view here.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
