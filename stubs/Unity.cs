// Stand-in for the Unity engine: only the members the scripts in src/ call, and in Engine the
// frame loop that a host drives in the player's place. Sound is not played: Play prints the clip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum KeyCode { Escape, Return, Space, T, R, LeftControl }

	public record struct Vector3(float x, float y, float z);

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color red => new Color(1, 0, 0, 1);
		public static Color green => new Color(0, 1, 0, 1);
	}

	public class Object
	{
		public string name = "";

		/// <summary>
		/// A component passed here is never removed, as Frame drops only listed GameObjects, unlike
		/// Unity, which destroys the component.
		/// </summary>
		public static void Destroy(Object obj) => Engine.Destroyed.Add(obj);

		/// <summary>
		/// Only the object passed is kept, so passing a component keeps nothing, unlike Unity,
		/// which keeps its whole root GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => Engine.Kept.Add(target);
	}

	public class GameObject : Object
	{
		public readonly List<Component> components = new();
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.Objects.Add(this);
		}

		// As Unity's serializer does, public List<> fields start empty; Awake runs as the component is made.
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			foreach (FieldInfo field in typeof(T).GetFields())
				if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					field.SetValue(component, Activator.CreateInstance(field.FieldType));
			components.Add(component);
			// Only Awake is sent; Unity also sends OnEnable to a new enabled behaviour.
			Engine.Send(component, "Awake");
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class Camera : Component
	{
		/// <summary>
		/// Returns the first Camera found, with no check of the MainCamera tag or of being enabled,
		/// both of which Unity makes.
		/// </summary>
		public static Camera main => Engine.Find<Camera>();
	}

	public class ParticleEmitter : Component
	{
		public bool enabled;
	}

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip;

		public void Play() => Console.WriteLine("sound: " + clip.name);
	}

	public class WaitForSeconds
	{
		public readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class MonoBehaviour : Component
	{
		public void Invoke(string methodName, float time) => Engine.Pending.Add((this, Time.time + time, () => Engine.Send(this, methodName), methodName));

		public void CancelInvoke(string methodName) => Engine.Pending.RemoveAll(p => p.owner == this && p.invoked == methodName);

		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
	}

	public static class Time
	{
		public static float time, deltaTime;
	}

	public static class Random
	{
		static readonly System.Random generator = new();

		public static int Range(int min, int max) => generator.Next(min, max);
	}

	public static class Input
	{
		internal static HashSet<KeyCode> held = new(), before = new();

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
		public static bool GetKeyUp(KeyCode key) => before.Contains(key) && !held.Contains(key);
	}

	public static class Application
	{
		public static int loadedLevel;

		public static void Quit() => Engine.Quitting = true;

		public static void LoadLevel(int index) => Engine.LevelToLoad = index;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	/// <summary>The player's loop, driven by a host: the scenes come from its builder.</summary>
	public static class Engine
	{
		public static readonly List<GameObject> Objects = new();
		public static readonly List<Object> Destroyed = new(), Kept = new();
		// Invoked methods and waiting coroutines: what runs, when, and for whom.
		public static readonly List<(MonoBehaviour owner, float at, Action run, string invoked)> Pending = new();
		static readonly HashSet<Component> started = new();
		static Action<int> buildScene;
		public static bool Quitting;
		public static int? LevelToLoad;

		public static void Begin(Action<int> scenes)
		{
			Objects.Clear(); Kept.Clear(); Destroyed.Clear(); Pending.Clear(); started.Clear();
			Time.time = 0; Quitting = false;
			Input.held.Clear();
			buildScene = scenes;
			LevelToLoad = 0;
		}

		public static void Frame(float deltaTime, params KeyCode[] keys)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.before = Input.held;
			Input.held = new HashSet<KeyCode>(keys);
			// What was destroyed or loaded last frame takes effect between frames.
			Objects.RemoveAll(Destroyed.Contains);
			Destroyed.Clear();
			if (LevelToLoad is int level)
			{
				LevelToLoad = null;
				Objects.RemoveAll(o => !Kept.Contains(o));
				Application.loadedLevel = level;
				buildScene(level);
			}
			Pending.RemoveAll(p => !Objects.Contains(p.owner.gameObject));
			List<MonoBehaviour> behaviours = Objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(started.Add))
				Send(behaviour, "Start");
			foreach (MonoBehaviour behaviour in behaviours)
				Send(behaviour, "Update");
			foreach (var due in Pending.Where(p => p.at <= Time.time).ToList())
				if (Pending.Remove(due))
					Run(due.run);
		}

		/// <summary>The first component of type T in the scene.</summary>
		public static T Find<T>() => Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				Pending.Add((owner, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0), () => Resume(owner, routine), null));
		}

		internal static void Send(Component target, string methodName) =>
			Run(() => target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null));

		/// <summary>As in Unity, what a script throws is printed and the game goes on.</summary>
		public static void Run(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				Exception cause = e is TargetInvocationException ? e.InnerException : e;
				Console.WriteLine(cause.GetType().Name + ": " + cause.Message);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Dropdown : Component
	{
		public int value;
	}
}
