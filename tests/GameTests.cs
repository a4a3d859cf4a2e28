/*
 * Drives the Program harness from xUnit. Each test starts with the prefs file deleted, console
 * output captured in a StringWriter, and the start scene rebuilt and run until the main menu
 * exists. It then types the same commands Program.Main reads, running 60 frames after each, and
 * checks panel states, texts, saved history and printed lines. Restart clears every object and
 * Manager.instance before calling Program.Start, but it leaves the prefs file in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameTests
{
	readonly StringWriter output = new StringWriter();

	public GameTests()
	{
		// Prefs live in a file, so deleting it keeps one test's saved values out of the next.
		PlayerPrefs.DeleteAll();
		// The ad and sound lines the stubs log land here, where Printed searches them.
		Console.SetOut(output);
		Restart();
	}

	static MainMenu Menu => Program.menu;

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame(1 / 60f);
		}
	}

	static void Shutdown()
	{
		Engine.objects.Clear();
		// Manager.instance is static and survives clearing the object list, so it is reset by
		// hand.
		Manager.instance = null;
	}

	/// <summary>
	/// The default of 130 frames is past the switch to the menu scene, which the first test places
	/// between frames 115 and 130, so Menu is set.
	/// </summary>
	static void Restart(int frames = 130)
	{
		Shutdown();
		Program.Start();
		Frames(frames);
	}

	static void Type(params string[] lines)
	{
		foreach (var line in lines)
		{
			Program.Type(line);
			// Sixty frames mirrors Program.Main, which waits that long after each typed line.
			Frames(60);
		}
	}

	/// <summary>
	/// Only whole lines match, so the cloud test's "1" needs a line that is exactly 1.
	/// </summary>
	bool Printed(string line) => output.ToString().Split(Environment.NewLine).Contains(line);

	[Fact]
	public void FirstSceneGoesOnToMainMenuAfterTwoSecondsAndKeepsTheManager()
	{
		// 115 frames is about 1.92 seconds and 130 is about 2.17, which pins the scene switch to
		// roughly two seconds.
		Restart(115);
		Assert.DoesNotContain(Engine.objects, o => o.GetComponent<MainMenu>() != null);
		Frames(15);
		Assert.Contains(Engine.objects, o => o.GetComponent<MainMenu>() != null);
		Assert.Contains(Manager.instance.gameObject, Engine.objects);
	}

	[Fact]
	public void TwoNamesGiveTheirPercentageAHistoryEntryAndAnAd()
	{
		// The bare name2 leaves the second name empty, and with an empty name the result panel
		// must stay hidden.
		Type("name1 Romeo", "name2", "result");
		Assert.False(Menu.ResultPanel.activeSelf);
		Type("name2 Juliet", "result");
		Assert.Equal("34.97", Menu.restulText.text);
		var saved = JsonUtility.FromJson<History>(PlayerPrefs.GetString("history")).items.Single();
		// The saved result is a number, so it is formatted to two decimals before comparing.
		Assert.Equal(("Romeo", "Juliet", "34.97"), (saved.n1, saved.n2, saved.result.ToString("##.##")));
		Assert.True(Printed("ad shown"));
	}

	[Fact]
	public void PercentageIsCappedAt100()
	{
		Type("name1 Alice", "name2 Oscar", "result");
		Assert.Equal("100", Menu.restulText.text);
	}

	[Fact]
	public void TryAgainHidesTheResult()
	{
		Type("name1 a", "name2 b", "result", "tryagain");
		Assert.False(Menu.ResultPanel.activeSelf);
	}

	[Fact]
	public void HistoryShowsARowForEachSavedEntryAfterARestart()
	{
		Type("name1 a", "name2 b", "result", "name2 c", "result");
		Restart();
		Type("history", "history");
		var rows = Menu.HistoryParent.transform;
		var shown = Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).gameObject.GetComponent<HistoryObject>());
		Assert.Equal(new[] { "a b 13.9", "a c 13.92" }, shown.Select(r => $"{r.name1.text} {r.name2.text} {r.result.text}"));
		Type("historyback");
		Assert.False(Menu.HistoryPanel.activeSelf);
	}

	[Fact]
	public void QuotesShowOneOfTheListAgainAndGoBack()
	{
		// Reflection reads the private loveQuotes field, so renaming that field breaks this test.
		var quotes = (List<string>)typeof(MainMenu).GetField("loveQuotes", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Menu);
		Type("quotes");
		Assert.True(Menu.QuotesPanel.activeSelf);
		Assert.Contains(Menu.QuoteText.text, quotes);
		Type("quoteagain");
		Assert.Contains(Menu.QuoteText.text, quotes);
		Type("quotesback");
		Assert.False(Menu.QuotesPanel.activeSelf);
	}

	[Fact]
	public void StoreOpensAndClosesAndBoughtAdsAreGone()
	{
		Type("store");
		Assert.True(Menu.StorePanel.activeSelf);
		Type("storeback");
		Assert.False(Menu.StorePanel.activeSelf);
		Assert.True(Menu.adButtons[0].activeSelf);
		// No typed command maps to a purchase, so the method is called directly.
		Menu.OnAdBought();
		Type("name1 a", "name2 b", "result");
		Assert.False(Printed("ad shown"));
		// Restart keeps the prefs file, so the hidden ad button after it shows that the purchase
		// is remembered.
		Restart();
		Assert.False(Menu.adButtons[0].activeSelf);
	}

	[Fact]
	public void ExitEndsTheProgram()
	{
		Shutdown();
		Console.SetIn(new StringReader("exit\nname1 a\n"));
		// Main runs its own Start, prints at frame 180 and then types exit. Only a real quit stops
		// it there; otherwise it would type name1 a before input ends, and Name1 would no longer
		// be empty.
		Program.Main();
		Assert.Equal("", Menu.name1.text);
		Assert.True(Printed("Name1: "));
	}

	[Fact]
	public void ClickSoundPlaysOnlyWhileSfxIsZero()
	{
		Type("quotes");
		Assert.True(Printed("sound: click"));
		// With sfx at 1 and the log cleared, neither later click may print the click sound.
		PlayerPrefs.SetInt("sfx", 1);
		output.GetStringBuilder().Clear();
		Type("quoteagain", "quotesback");
		Assert.False(Printed("sound: click"));
	}

	[Fact]
	public void CloudFunctionResultOrErrorIsPrinted()
	{
		var start = new ProcessStartInfo("node", "../../../../stubs/functions-server.js") { RedirectStandardOutput = true };
		start.Environment["FUNCTIONS_PORT"] = "5101";
		using var server = Process.Start(start);
		// Blocks until the server prints its first line before the menu scene is built.
		server.StandardOutput.ReadLine();
		try
		{
			// GetHttpsCallable reads FUNCTIONS_URL on each call, so it is set before Restart
			// builds the scene.
			Environment.SetEnvironmentVariable("FUNCTIONS_URL", "http://127.0.0.1:5101/");
			Restart();
			Assert.True(SpinWait.SpinUntil(() => Printed("1"), 5000));
			output.GetStringBuilder().Clear();
			Environment.SetEnvironmentVariable("FUNCTIONS_URL", "http://127.0.0.1:5101/none/");
			Restart();
			Assert.True(SpinWait.SpinUntil(() => Printed("error"), 5000));
		}
		finally
		{
			server.Kill();
			// Clearing the variable sends later calls back to the default address.
			Environment.SetEnvironmentVariable("FUNCTIONS_URL", null);
		}
	}
}
