// The start: plays the engine's part. It builds the scene as the engine would load it, then reads
// commands from standard input and runs one frame after each.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zalriro;

public static class Program {
	public static void Main(string[] args) {
		WebAPI.ServerUrl = "http://127.0.0.1:8765/";
		if (args.Length < 2) { GameServer.start(WebAPI.ServerUrl); }
		buildScene(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "example/user.json"));
		Console.WriteLine(show());
		for (string line; (line = Console.ReadLine()) != null;) {
			Console.WriteLine(run(line));
		}
	}

	/// Loads a new scene with the singletons and the three screens (inactive until opened), and the player's data in gv.
	public static void buildScene(string userFile) {
		SceneManager.LoadScene("MainMenu");
		foreach (var type in new[] { typeof(gv), typeof(MessageBox), typeof(NowLoading), typeof(CommonUI), typeof(SceneCoordinator), typeof(MenuController) }) {
			build(type, true);
		}
		foreach (var type in new[] { typeof(MusicSelect), typeof(NameEntry), typeof(OptionsMenu) }) {
			build(type, false);
		}
		JsonConvert.PopulateObject(File.ReadAllText(userFile), gv.Instance);
		MessageBox.Instance.gameObject.SetActive(false);
		NowLoading.Instance.hide();
	}

	/// Makes the script's object with each [SerializeField] field filled as its scene would.
	static void build(Type type, bool active) {
		var go = new GameObject(type.Name);
		go.SetActive(active);
		var script = go.AddComponent(type);
		foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField)))) {
			field.SetValue(script, serialized(field, go));
		}
	}

	static object serialized(FieldInfo field, GameObject parent) {
		if (field.FieldType == typeof(Sprite)) { return new Sprite { name = field.Name }; }
		if (field.FieldType == typeof(string)) { return "クレジット\nおんがく: ねこの合唱団\nえ: みけ"; }
		var child = new GameObject(field.Name, parent);
		if (field.FieldType == typeof(GameObject[])) {
			return Enum.GetNames(typeof(gv.BaitType)).Select(name => new GameObject(name, child)).ToArray();
		}
		if (field.FieldType != typeof(GameObject)) { return child.AddComponent(field.FieldType); }
		// Menus, popups, the click guard and the event badge start hidden; a level gauge shows five images.
		bool gauge = field.Name.EndsWith("LevelGauge");
		child.SetActive(gauge);
		for (int i = 1; gauge && i <= 5; i++) {
			new GameObject("Level" + i, child).AddComponent<Image>();
		}
		return child;
	}

	/// Runs one command, then one frame, and tells what the scene shows.
	public static string run(string command) {
		string verb = command.Split(' ')[0], argument = command.Substring(verb.Length).Trim();
		var active = Engine.objects.Where(g => g.activeInHierarchy).ToList();
		switch (verb) {
			case "open":
				MenuController.Instance.open(Engine.objects.First(g => g.name == argument));
				break;
			case "click":
				var button = active.Where(g => g.name == argument).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b?.enabled == true);
				if (button == null) { return "no active, enabled button " + argument; }
				button.onClick.Invoke();
				break;
			case "type":
				active.Select(g => g.GetComponent<InputField>()).First(f => f != null).text = argument;
				break;
		}
		Engine.frame();
		return show();
	}

	/// The scene's name and each active object, with its text or its sprite's name.
	public static string show() {
		return string.Join("\n", Engine.objects.Where(g => g.activeInHierarchy).Select(g => {
			string shown = g.GetComponent<Text>()?.text ?? g.GetComponent<InputField>()?.text ?? g.GetComponent<Image>()?.sprite?.name;
			return path(g) + (shown != null ? ": " + shown : "");
		}).Prepend("scene: " + SceneManager.GetActiveScene().name));
	}

	static string path(GameObject g) {
		return g.parent == null ? g.name : path(g.parent) + "/" + g.name;
	}
}
