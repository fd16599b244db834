/*
 * Tests of achievements sent to Steam and kept in the settings file, of saving and loading
 * settings, of the invert-Y setting read at start, and of the sound lines the host prints.
 * Achievement tests build a fixture only for setup, then call AchievementsMethods directly.
 * InSteam reads Steam's flag and FromFile reloads the file into SaveLoad.savedSettings. Static
 * switches changed by a test are restored in finally blocks.
 */
using System.IO;
using System.Linq;
using Assets.Scripts;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  /// <summary>
  /// Jobs 14-16: achievements through Steam and the settings file, the saved settings the start
  /// loads, and the sounds and pixel bursts the player makes.
  /// </summary>
  public class SettingsSoundEffectsTests
  {
    // The player stands on the underside of the slab, where gravity is inverted.
    private const string LOWER_PLAYER = "player 5 3 0\nobject Player 48 -32 32 32\n";

    private static bool InSteam(string achievement)
    {
      bool achieved;
      // The call's own return value is ignored, so an achievement Steam cannot read counts as not
      // achieved.
      SteamUserStats.GetAchievement(achievement, out achieved);
      return achieved;
    }

    // What the settings file holds now, read back as the start reads it.
    private static Settings FromFile()
    {
      // Loading replaces SaveLoad.savedSettings, so calling FromFile also resets the in-memory
      // settings to what the file holds.
      SaveLoad.LoadSettings();
      return SaveLoad.savedSettings;
    }

    private static void DeleteSettingsFile()
    {
      // Every file in the persistent data folder is deleted, not only the settings file.
      foreach (string file in Directory.GetFiles(Application.persistentDataPath))
        File.Delete(file);
    }

    [Fact]
    public void AnAchievementUnlocksInSteamWithTheEarnedOnesAndIsSaved()
    {
      new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      // ACH_FIND_BANANA is marked as earned only in memory. The assertions show the next unlock
      // sends it to Steam and saves it together with ACH_FAY, while an unearned one such as
      // ACH_FIND_HEART stays locked.
      SaveLoad.savedSettings.ACH_FIND_BANANA = true;

      AchievementsMethods.FairyAchievementObtained(new SteamStatsAndAchievements());

      Assert.True(InSteam("ACH_FAY"));
      Assert.True(InSteam("ACH_FIND_BANANA"));
      Assert.False(InSteam("ACH_FIND_HEART"));
      Settings saved = FromFile();
      Assert.True(saved.ACH_FAY);
      Assert.True(saved.ACH_FIND_BANANA);
    }

    [Fact]
    public void AnEarnedAchievementIsLoggedOnceAndNotSentOrSavedAgain()
    {
      new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      var steam = new SteamStatsAndAchievements();
      var console = System.Console.Out;
      var log = new StringWriter();
      System.Console.SetOut(log);
      AchievementsMethods.debugLogAchievements = true;
      try
      {
        AchievementsMethods.LightningCoreAchievementObtained(steam);
        // Steam's flag and the file are both cleared, so the second call can only be blocked by
        // the flag still set in memory.
        SteamUserStats.ClearAchievement("ACH_LIGHTNING_CORE");
        DeleteSettingsFile();
        AchievementsMethods.LightningCoreAchievementObtained(steam);
      }
      finally
      {
        AchievementsMethods.debugLogAchievements = false;
        System.Console.SetOut(console);
      }

      // The log holds a single line, so the second call did not log again. It also neither re-sent
      // the achievement to Steam nor saved it.
      Assert.Equal("ACH_LIGHTNING_CORE" + System.Environment.NewLine, log.ToString());
      Assert.False(InSteam("ACH_LIGHTNING_CORE"));
      Assert.False(FromFile().ACH_LIGHTNING_CORE);
    }

    [Fact]
    public void WhileSwitchedOffNothingUnlocksAndTheSameAchievementUnlocksLater()
    {
      new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      var steam = new SteamStatsAndAchievements();
      AchievementsMethods.activateAchievements = false;
      try
      {
        AchievementsMethods.BloodCoreAchievementObtained(steam);
        Assert.False(SaveLoad.savedSettings.ACH_BLOOD_CORE);
        Assert.False(InSteam("ACH_BLOOD_CORE"));
        Assert.False(FromFile().ACH_BLOOD_CORE);
      }
      finally
      {
        // The switch is restored in finally, so a failed assertion inside cannot leave
        // achievements off for later tests.
        AchievementsMethods.activateAchievements = true;
      }

      // Nothing was marked while switched off, so the same call now unlocks and saves the
      // achievement.
      AchievementsMethods.BloodCoreAchievementObtained(steam);

      Assert.True(InSteam("ACH_BLOOD_CORE"));
      Assert.True(FromFile().ACH_BLOOD_CORE);
    }

    [Fact]
    public void TheSettingsFileRoundTripsAndGivesDefaultsWhenMissing()
    {
      new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      SaveLoad.SaveSettings(new Settings { ACH_PRIUS_DEAD = true, musicType = 2, invertYAxis = 1, fairyCheatCodeActive = true });
      // Memory is reset to defaults, so the values checked next can only have come from the file.
      SaveLoad.savedSettings = new Settings();

      Settings loaded = FromFile();

      Assert.True(loaded.ACH_PRIUS_DEAD);
      Assert.False(loaded.ACH_FAY);
      Assert.Equal(2, loaded.musicType);
      Assert.Equal(1, loaded.invertYAxis);
      Assert.True(loaded.fairyCheatCodeActive);

      DeleteSettingsFile();
      // With no file, loading gives defaults: false flags and zero numbers.
      loaded = FromFile();

      Assert.False(loaded.ACH_PRIUS_DEAD);
      Assert.Equal(0, loaded.musicType);
      Assert.Equal(0, loaded.invertYAxis);
      Assert.False(loaded.fairyCheatCodeActive);
    }

    // Invert Y, loaded from the saved file at the start, swaps up and down only upside down.
    [Theory]
    [InlineData(true, 0, "down")]
    [InlineData(true, 1, "up")]
    [InlineData(false, 1, "down")]
    public void InvertYAxisFromTheSavedFileSwapsTheCrouchUpsideDown(bool lowerWorld, int invertYAxis, string crouchButton)
    {
      var fixture = new GameFixture(GameFixture.FLOOR + (lowerWorld ? LOWER_PLAYER : GameFixture.PLAYER),
        new Settings { invertYAxis = invertYAxis });
      string otherButton = crouchButton == "down" ? "up" : "down";
      // The 30 frames cover the startup and the landing on the chosen side of the slab.
      fixture.Run("none", 30);
      Assert.Equal(!lowerWorld, fixture.Player.NormalGravity);

      fixture.Run(otherButton, 5);
      Assert.Equal(Player.PlayerStates.LookingUp, fixture.Player.PlayerState);

      fixture.Run(crouchButton, 5);
      Assert.Equal(Player.PlayerStates.Crouch, fixture.Player.PlayerState);
    }

    [Fact]
    public void TheHostPrintsTheSoundsOfAJumpAndAShot()
    {
      var fixture = new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      // The 30 frames cover the startup. The jump is then allowed 60 frames to land before fire is
      // pressed.
      fixture.Run("none", 30);

      fixture.Run("jump", 5);
      fixture.Run("none", 60);
      fixture.Run("fire", 2);

      Assert.Contains("sound: play playerJump (1)", fixture.Output);
      Assert.Contains("sound: play playerAttack (1)", fixture.Output);
    }
  }
}
