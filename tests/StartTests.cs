/*
 * Checks that a first start lands on the menu with default progress: only levels 1 and 2 unlocked,
 * no world 2, no bonus game and no items, all written to player prefs. Values changed and saved
 * then come back unchanged after a restart.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FirstStartCreatesTheSavedProgressAndALaterStartReadsItBack()
	{
		Assert.Equal("thegame", Host.CurrentScene);
		Assert.True(PDO.LEVELS_DATA["level1"]["unlocked"].b);
		Assert.True(PDO.LEVELS_DATA["level2"]["unlocked"].b);
		Assert.False(PDO.LEVELS_DATA["level3"]["unlocked"].b);
		Assert.Equal(999, (int)PDO.LEVELS_DATA["level1"]["allowedtime"].n);
		Assert.Equal(0, (int)PDO.WORLDS_DATA["world2"].n);
		Assert.False(PDO.BONUS_GAMES_DATA["bonusgame1"]["unlocked"].b);
		Assert.Equal(0, (int)PDO.ITEMS_DATA["moretime"].n);
		Assert.Contains("\"level2\"", PlayerPrefs.GetString("levelsjson"));

		// 321 minerals and an unlocked level 3 differ from the defaults, so reading them back
		// after the restart shows the saved data was loaded, not recreated.
		PDO.ITEMS_DATA.SetField("totalcoins", 321);
		PDO.LEVELS_DATA["level3"].SetField("unlocked", true);
		PDO.SaveData();
		Restart();

		Assert.Equal(321, Minerals);
		Assert.True(PDO.LEVELS_DATA["level3"]["unlocked"].b);
	}
}
