// Stand-in for the Unity engine (not rebuilt): nothing is drawn or heard. Renderers, materials,
// animators, particle systems and audio sources record what they were told, so it can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class Material : Object
    {
        public Texture mainTexture;
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        public void SetColor(string name, Color value) => _colors[Shader.PropertyToID(name)] = value;
        public void SetFloat(string name, float value) => _floats[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => _colors.GetValueOrDefault(Shader.PropertyToID(name));
        public float GetFloat(string name) => _floats.GetValueOrDefault(Shader.PropertyToID(name));
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        private Material _material;
        // Each renderer gets its own material on first use.
        public Material material { get => _material ??= new Material(); set => _material = value; }
    }
    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        private Dictionary<int, float> _weights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => _weights[index] = value;
        public float GetBlendShapeWeight(int index) => _weights.GetValueOrDefault(index);
    }

    public class Camera : Behaviour { }
    public class CanvasGroup : Component { public float alpha = 1; }

    public class Animator : Behaviour
    {
        public float speed = 1;
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        // The state last crossfaded to, by layer.
        public Dictionary<int, string> states = new Dictionary<int, string>();
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => states[layer < 0 ? 0 : layer] = stateName;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.GetValueOrDefault(name);
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.GetValueOrDefault(name);
    }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public class ParticleSystem : Component
    {
        private ParticleSystemSimulationSpace _simulationSpace;
        private Color _startColor = new Color(1, 1, 1);
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public MainModule main => new MainModule { _system = this };

        public struct MainModule
        {
            internal ParticleSystem _system;
            public ParticleSystemSimulationSpace simulationSpace { get => _system._simulationSpace; set => _system._simulationSpace = value; }
            public Color startColor { get => _system._startColor; set => _system._startColor = value; }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool isPlaying { get; private set; }
        // Every clip handed to PlayOneShot, in order.
        public List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() => isPlaying = true;
        /// <summary>
        /// In this stub volumeScale is ignored and the clip is only recorded; Unity plays it at the
        /// volume scaled by that value.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => oneShots.Add(clip);
    }

    [System.Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class CharacterController : Collider
    {
        public CollisionFlags collisionFlags;
        /// <summary>
        /// This stub moves by the full motion with no collision checks and returns the preset
        /// flags, unlike Unity, which stops at colliders and works out the flags from the move.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return collisionFlags;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    /// <summary>
    /// Plainest physics: a cast finds the nearest enabled collider on a masked layer straight below
    /// the origin, whatever the direction and radius.
    /// </summary>
    public struct PhysicsScene
    {
        internal SceneManagement.Scene _scene;

        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Component c in Engine._components)
            {
                if (!(c is Collider col) || !col || !col.enabled || !col.gameObject.activeInHierarchy) continue;
                if (col.gameObject.scene != _scene || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                float distance = origin.y - col.transform.position.y;
                if (distance < 0 || distance > maxDistance || (hitInfo.collider && distance >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { collider = col, distance = distance, point = new Vector3(origin.x, origin.y - distance, origin.z) };
            }
            return hitInfo.collider;
        }

        public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
    }
}
