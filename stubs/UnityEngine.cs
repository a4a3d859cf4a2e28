// Stand-in for the Unity engine: what src/ calls, and the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);

		public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

		/// <summary>
		/// The copy keeps the original's name, whereas Unity appends (Clone) to it.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Transform parent)
		{
			var copies = new Dictionary<object, object>();
			var copy = Copy(original, copies);
			foreach (var component in copies.Values.OfType<Component>())
			{
				foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.GetValue(component) is object value && copies.TryGetValue(value, out var own))
					{
						field.SetValue(component, own);
					}
				}
			}
			copy.transform.parent = parent;
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<object, object> copies)
		{
			var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (var component in original.components.Skip(1))
			{
				copies[component] = component.MemberwiseClone();
				copy.components.Add((Component)copies[component]);
			}
			foreach (var child in original.transform.children)
			{
				Copy(child.gameObject, copies).transform.parent = copy.transform;
			}
			return copy;
		}
	}

	public class GameObject : Object
	{
		public readonly List<Component> components = new();
		public readonly Transform transform;
		public bool activeSelf = true;
		internal bool kept;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new();
		Transform parentTransform;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index) => children[index];
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		public static void print(object message) => Console.WriteLine(message);

		public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));

		internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
	}

	public class SerializeField : Attribute { }

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
			// Whatever the clip, this only logs the same line, whereas Unity plays the source's
			// clip.
			Debug.Log("sound: music");
		}

		public void Stop() => isPlaying = false;

		public void PlayOneShot(AudioClip clip) => Debug.Log("sound: " + clip.name);
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Does nothing here, unlike Unity, which starts emitting particles.
		/// </summary>
		public void Play() { }

		public void Stop() { }
	}

	public class Animator : Component
	{
		/// <summary>
		/// Does nothing here, unlike Unity, which moves the animator to that state.
		/// </summary>
		public void Play(string stateName) { }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Random
	{
		public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
	}

	public static class Application
	{
		public static event Action quitting;

		public static void Quit() => quitting?.Invoke();
	}

	public static class JsonUtility
	{
		/// <summary>
		/// Newtonsoft also writes public properties, which Unity's JsonUtility skips.
		/// </summary>
		public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

		public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
	}

	public static class PlayerPrefs
	{
		static readonly string path = Environment.GetEnvironmentVariable("PREFS_FILE") ?? "prefs.json";

		static JObject Load() => File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();

		/// <summary>
		/// Each set rewrites the file at once, whereas Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		static void Set(string key, JToken value)
		{
			var prefs = Load();
			prefs[key] = value;
			File.WriteAllText(path, prefs.ToString());
		}

		public static string GetString(string key) => (string)Load()[key] ?? "";

		public static int GetInt(string key) => (int?)Load()[key] ?? 0;

		public static void SetString(string key, string value) => Set(key, value);

		public static void SetInt(string key, int value) => Set(key, value);

		public static void DeleteAll() => File.Delete(path);
	}

	public static class Engine
	{
		public static readonly List<GameObject> objects = new();
		internal static readonly List<GameObject> destroyed = new();
		internal static readonly List<(MonoBehaviour target, string method, float at)> invokes = new();
		internal static float time;

		public static void Frame(float deltaTime)
		{
			time += deltaTime;
			var behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (var behaviour in behaviours.Where(b => !b.awoken))
			{
				behaviour.awoken = true;
				behaviour.Call("Awake");
			}
			foreach (var behaviour in behaviours.Where(b => !b.started))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			behaviours.ForEach(b => b.Call("Update"));
			foreach (var invoke in invokes.Where(i => i.at <= time).ToList())
			{
				invokes.Remove(invoke);
				if (objects.Contains(invoke.target.gameObject))
				{
					invoke.target.Call(invoke.method);
				}
			}
			foreach (var gameObject in destroyed)
			{
				gameObject.transform.parent = null;
				Drop(gameObject);
			}
			destroyed.Clear();
		}

		static void Drop(GameObject gameObject)
		{
			objects.Remove(gameObject);
			gameObject.transform.children.ForEach(child => Drop(child.gameObject));
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class InputField : Component
	{
		public string text = "";
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static Action<string> build;

		/// <summary>
		/// Objects are removed and the scene is built at once, whereas Unity finishes loading in
		/// the next frame.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			Engine.objects.RemoveAll(o => !o.kept);
			build(sceneName);
		}
	}
}
