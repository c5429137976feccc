// Stand-in for the Unity engine (not rebuilt): only the members that are called.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
    }

    public class MonoBehaviour : Component
    {
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            components.Add(component);
            componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }

        public T GetComponentInChildren<T>()
        {
            // Looks only at this object's own components, unlike Unity, which also searches its
            // children.
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class AudioSource : Component
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup;
    }

    public class AssetBundle
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            // Reads a text list instead of Unity's binary bundle format. Each line holds a prefab
            // name followed by the component type names to add.
            foreach (string line in new StreamReader(stream).ReadToEnd().Split('\n'))
            {
                if (line == "")
                {
                    continue;
                }
                string[] words = line.Split(' ');
                GameObject prefab = new GameObject(words[0]);
                foreach (string component in words.Skip(1))
                {
                    prefab.AddComponent(Type.GetType("UnityEngine." + component, true));
                }
                bundle.assets[prefab.name] = prefab;
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return assets.TryGetValue(name, out Object asset) ? asset as T : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
