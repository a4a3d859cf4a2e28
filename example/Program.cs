// Plays Unity's part: builds the scenes, runs frames, types and clicks, prints the screen.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	/// <summary>
	/// Set each time a scene other than Start is built; Type and the tests reach the menu through
	/// it, so it is null until the first scene switch.
	/// </summary>
	public static MainMenu menu;
	static bool quit;

	public static void Main()
	{
		// Application.Quit raises this event, and the flag ends the frame loop after the current
		// frame.
		Application.quitting += () => quit = true;
		Start();
		// Reading on a task lets frames keep running while no line has been typed.
		var line = Task.Run(Console.ReadLine);
		// The first print waits for frame 180, three seconds at 60 frames per second. Input is
		// taken only from printAt on, and each typed line moves printAt 60 frames ahead, so the
		// screen prints one second after a line and the next line waits until then.
		for (int frame = 0, printAt = 180; !quit; frame++)
		{
			Engine.Frame(1 / 60f);
			Thread.Sleep(16);
			if (frame == printAt)
			{
				Print();
			}
			if (frame >= printAt && line.IsCompleted)
			{
				// ReadLine gives null at the end of input, which ends Main without quitting.
				if (line.Result == null)
				{
					return;
				}
				Type(line.Result);
				printAt = frame + 60;
				line = Task.Run(Console.ReadLine);
			}
		}
	}

	public static void Start()
	{
		// LoadScene clears the objects that are not kept and calls back into Build with the scene
		// name.
		SceneManager.build = Build;
		Build("Start");
	}

	static void Build(string scene)
	{
		// Any name other than Start builds the menu scene.
		if (scene == "Start")
		{
			var manager = new GameObject("Manager").AddComponent<Manager>();
			manager.musicAud = manager.gameObject.AddComponent<AudioSource>();
			manager.sfxAud = manager.gameObject.AddComponent<AudioSource>();
			manager.click = new AudioClip { name = "click" };
			manager.win = new AudioClip { name = "win" };
			manager.lose = new AudioClip { name = "lose" };
			return;
		}
		menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		menu.MainPanel = new GameObject("MainPanel");
		// Panels start inactive, and activeInHierarchy checks parents, so their children are
		// skipped by Print and by Frame until a panel is shown.
		menu.ResultPanel = Hidden("ResultPanel");
		menu.QuotesPanel = Hidden("QuotesPanel");
		menu.HistoryPanel = Hidden("HistoryPanel");
		menu.StorePanel = Hidden("StorePanel");
		menu.name1 = Child("Name1", menu.MainPanel).AddComponent<InputField>();
		menu.name2 = Child("Name2", menu.MainPanel).AddComponent<InputField>();
		menu.adButtons.Add(Label("AdButton", menu.MainPanel, "Remove ads").gameObject);
		menu.restulText = Label("Result", menu.ResultPanel);
		menu.resultPartclies = Child("Particles", menu.ResultPanel).AddComponent<ParticleSystem>();
		menu.QuoteText = Label("Quote", menu.QuotesPanel);
		menu.QuoteAnim = menu.QuoteText.gameObject.AddComponent<Animator>();
		menu.HistoryParent = Child("Rows", menu.HistoryPanel);
		// The row template sits under an inactive object, so it is neither printed nor updated.
		// Instantiate copies it and points the copy's label fields at the copied children.
		var row = Child("Row", Hidden("Prefabs")).AddComponent<HistoryObject>();
		row.name1 = Label("RowName1", row.gameObject);
		row.name2 = Label("RowName2", row.gameObject);
		row.result = Label("RowPercent", row.gameObject);
		menu.HistoryPrefab = row.gameObject;
		Label("Offer", menu.StorePanel, "No more ads");
		new GameObject("Firebase").AddComponent<FirebaseConnecting>();
	}

	static GameObject Hidden(string name)
	{
		var panel = new GameObject(name);
		panel.SetActive(false);
		return panel;
	}

	static GameObject Child(string name, GameObject parent)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static Text Label(string name, GameObject parent, string text = "")
	{
		var label = Child(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	public static void Type(string line)
	{
		// With "name1 Romeo Montague", the command is name1 and the text is "Romeo Montague". A
		// bare "name2" gives an empty text.
		var words = line.Split(' ', 2);
		var text = words.ElementAtOrDefault(1) ?? "";
		// Unknown commands map to an action that does nothing.
		Action click = words[0] switch
		{
			"name1" => () => menu.name1.text = text,
			"name2" => () => menu.name2.text = text,
			"result" => menu.OnResultClick,
			"tryagain" => menu.OnTryAgainClick,
			"history" => menu.OnhistoryClick,
			"historyback" => menu.OnHistoryBackClick,
			"quotes" => menu.OnQuotesClick,
			"quoteagain" => menu.OnQuoteAgainClick,
			"quotesback" => menu.OnQuotesBackClick,
			"store" => menu.OnAdClick,
			"storeback" => menu.OnAdBackClick,
			"exit" => menu.OnExitClick,
			_ => () => { },
		};
		click();
	}

	static void Print()
	{
		Console.WriteLine("--");
		// Objects print in creation order. A Text is preferred over an InputField on the same
		// object.
		foreach (var o in Engine.objects.Where(o => o.activeInHierarchy))
		{
			var text = o.GetComponent<Text>()?.text ?? o.GetComponent<InputField>()?.text;
			if (text != null)
			{
				Console.WriteLine(o.name + ": " + text);
			}
		}
	}
}
