// The install reward and the play report, through the game server's stand-in on loopback.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServerTests : GameTest, IDisposable
{
	GameServer server;

	// the game server's stand-in, with that many confirmed installs, as the game's proxy
	void StartServer(int installs)
	{
		server = new GameServer(0, installs);
		server.Start();
		// The proxy setting routes the game's web requests to the local server.
		Environment.SetEnvironmentVariable(WWW.ProxyVariable, server.Url);
	}

	int Served(string page) { return server.Requests.Count(r => r.StartsWith("/gravitybender/" + page + "?")); }

	/// <summary>
	/// This clears the proxy so later tests start offline again, then runs the base cleanup.
	/// </summary>
	public new void Dispose()
	{
		if (server != null) server.Stop();
		Environment.SetEnvironmentVariable(WWW.ProxyVariable, null);
		base.Dispose();
	}

	[Fact]
	public void ConfirmedInstallAfterMoreAppsAddsItsMineralsOnceAndTheStoreShowsThem()
	{
		// the menu started offline: its check found nothing; now the phone is online
		StartServer(1);
		Assert.Contains("BalanceText: Your balance is 0\n", Play("tap Store"));

		Assert.Contains("BalanceText: Your balance is 800\n", Play("tap MineralOffer"));
		Assert.Equal(800, Minerals);
		Assert.Contains("\"totalcoins\":800", PlayerPrefs.GetString("itemsjson"));
		Assert.Equal(1, Served("checkinstall.php"));
		Assert.Equal(1, Served("markrewarded.php"));
		// The first request is the install check, and it carries the advertising id.
		Assert.Contains("uuid=" + AndroidJavaObject.DefaultAdvertisingId + "&", server.Requests[0]);

		// the next checks, after More Apps again and at the next start, add nothing
		Assert.Contains("BalanceText: Your balance is 800\n", Play("tap MineralOffer"));
		Restart();
		Play("wait 1");
		Assert.Equal(800, Minerals);
		// There are three checks: two More Apps taps and the restart. The single markrewarded
		// keeps the 800 from being added twice.
		Assert.Equal(3, Served("checkinstall.php"));
		Assert.Equal(1, Served("markrewarded.php"));
	}

	[Fact]
	public void FailedLevelSendsItsReportWithTheUnlockedWorldsAndLevels()
	{
		StartServer(0);
		Restart();
		PDO.WORLDS_DATA.SetField("world2", 1);
		PDO.LEVELS_DATA["level3"].SetField("unlocked", true);
		Play("tap Play", "touch SelectLevel2", "tap Play", "wait 1", "key q", "wait 2");
		Assert.Contains("BigText: Time is up", Play("tap No"));
		// No report is sent until the out-of-time screen appears.
		Assert.Equal(0, Served("theend.php"));

		Assert.Contains("== scene outoftime", Play("wait 6"));
		string report = Uri.UnescapeDataString(server.Requests.Single(r => r.StartsWith("/gravitybender/theend.php?")));
		Assert.Contains("?uuid=" + AndroidJavaObject.DefaultAdvertisingId + "&", report);
		// w lists worlds 1 to 3 as unlocked or not, l is the level played, and ul lists the
		// unlocked levels, with a trailing comma.
		Assert.Contains("&w=1,1,0&l=2&ul=1,2,3,&", report);
		Assert.Contains("&b=0&", report);
	}

	[Fact]
	public void WithNoServerTheMenuStartsAndTheBalanceStays()
	{
		// offline (no proxy setting), then a proxy that nobody answers
		SetMinerals(120);
		PDO.SaveData();
		Assert.Contains("BalanceText: Your balance is 120\n", Play("tap Store", "tap MineralOffer"));

		StartServer(1);
		// With the server stopped, the proxy points at a port that nobody answers.
		server.Stop();
		Restart();
		Assert.Contains("== scene thegame", Play("show"));
		Assert.Contains("BalanceText: Your balance is 120\n", Play("tap Store", "tap MineralOffer"));
		Assert.Equal(120, Minerals);
		Assert.Empty(server.Requests);
	}
}
