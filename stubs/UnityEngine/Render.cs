// Stand-in for Unity's rendering, sound and animation, with no output device: they hold their values; a sound played is written to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }

        public Color GetColor(int nameID)
        {
            return colors.TryGetValue(nameID, out var value) ? value : default(Color);
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        Dictionary<int, Color> properties = new Dictionary<int, Color>();

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            this.properties = new Dictionary<int, Color>(properties?.colors ?? new Dictionary<int, Color>());
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.colors = new Dictionary<int, Color>(properties);
        }
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out var id))
            {
                // IDs count up from 1 in order of first request, unlike Unity's values, so compare
                // them only with IDs from this method.
                ids[name] = id = ids.Count + 1;
            }
            return id;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("[audio] " + clip.name);
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    // Plays one one-second clip from the moment its object is enabled.
    public class Animator : Behaviour
    {
        float enabledTime;

        void OnEnable()
        {
            enabledTime = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored here, unlike Unity, which reads that layer's state.
            return new AnimatorStateInfo { normalizedTime = gameObject.activeInHierarchy ? Time.time - enabledTime : 0f };
        }
    }
}
