// Plain stand-in for the Unity engine, the host, which is not rebuilt: only the engine members that
// the scripts call, and the scripts' life cycle (Awake, OnEnable, OnDisable, Start, frames, scene loads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object { public string name; }
	public class SerializeField : Attribute { }
	public class MultilineAttribute : Attribute { }
	public class Sprite : Object { }
	public class TextAsset : Object { public string text; }

	public static class Resources {
		/// Reads a text file under Resources/ beside the program.
		public static T Load<T>(string path) where T : Object {
			return new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")) } as T;
		}
	}

	/// The host's side: the scene's objects, and the frame step that the host calls.
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static event Action everyFrame;

		/// Runs the Starts that are due, then what waits for the next frame.
		public static void frame() {
			foreach (var script in objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.live && !m.started)) {
				script.started = true;
				script.call("Start");
			}
			everyFrame?.Invoke();
		}
	}

	public class GameObject : Object {
		public readonly GameObject parent;
		internal readonly List<GameObject> children = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal event Action destroyed;
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (parent == null || parent.activeInHierarchy);

		public GameObject(string name, GameObject parent = null) {
			this.name = name;
			this.parent = parent;
			parent?.children.Add(this);
			Engine.objects.Add(this);
		}

		public Component AddComponent(Type type) {
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			(component as MonoBehaviour)?.follow();
			return component;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return tree().SelectMany(g => g.components.OfType<T>()).ToArray(); }
		IEnumerable<GameObject> tree() { return children.SelectMany(c => c.tree()).Prepend(this); }

		public void SetActive(bool value) {
			activeSelf = value;
			foreach (var script in tree().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList()) script.follow();
		}

		internal void destroy() {
			if (parent == null) { SetActive(false); }
			destroyed?.Invoke();
			Engine.objects.Remove(this);
		}
	}

	public class Component : Object { public GameObject gameObject; }
	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour {
		bool awoken;
		internal bool live, started;

		/// Calls Awake, OnEnable or OnDisable as the object turns active or inactive.
		internal void follow() {
			bool active = gameObject.activeInHierarchy;
			if (active && !awoken) { awoken = true; call("Awake"); }
			if (active == live) return;
			live = active;
			call(active ? "OnEnable" : "OnDisable");
		}
		internal void call(string method) {
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene { public string name; }

	public static class SceneManager {
		static Scene active;
		public static Scene GetActiveScene() { return active; }
		/// Destroys the objects of the scene before and loads nothing, since no scene files exist.
		public static void LoadScene(string sceneName) {
			foreach (var g in Engine.objects.ToList()) g.destroy();
			active.name = sceneName;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour { public string text; }
	public class Image : Behaviour { public Sprite sprite; }
	public class InputField : Behaviour { public string text = string.Empty; }
	public class Button : Behaviour {
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();
		public class ButtonClickedEvent {
			Action listeners;
			public void AddListener(Action call) { listeners += call; }
			public void Invoke() { listeners?.Invoke(); }
		}
	}
}
