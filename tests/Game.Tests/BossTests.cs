using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts;
using Assets.Scripts.Bosses;
using Xunit;

namespace Game.Tests
{
  /// <summary>
  /// The boss fights of examples/Host/scenes, with the player moved where its shots reach the boss
  /// and the boss's lives lowered to keep each fight short.
  /// </summary>
  public class BossTests
  {
    // The player stands under the demon, which the intro holds in place while NoControl is set.
    private static readonly string[] DEMON = { "object Player 80 -48", "object Player 400 -48" };
    // The player stands under the cloud, which waits 5 s in its intro.
    private static readonly string[] UNDER_CLOUD = { "object Player 80 16", "object Player 400 16" };
    // The cloud floats at the player's height, 324 units to its right.
    private static readonly string[] LEVEL_CLOUD = { "object EvilCloud 400 160", "object EvilCloud 400 86" };
    // The player stands under the dragon's neck, where the four heads appear.
    private static readonly string[] DRAGON = { "object Player 80 16", "object Player 380 16" };

    /// <summary>Loads the scene with the changes, sets up each boss, and lets the player wake up.</summary>
    private static GameFixture Load(string scene, Action<Boss> setUp, params string[][] changes)
    {
      var dir = new DirectoryInfo(AppContext.BaseDirectory);
      while (!Directory.Exists(Path.Combine(dir.FullName, "examples", "Host", "scenes"))) dir = dir.Parent;
      string text = File.ReadAllText(Path.Combine(dir.FullName, "examples", "Host", "scenes", scene + ".txt"));
      foreach (var change in changes)
      {
        Assert.Contains(change[0], text);
        text = text.Replace(change[0], change[1]);
      }
      var fixture = new GameFixture(text);
      foreach (var boss in fixture.Game.Bosses)
        setUp(boss);
      // The player takes no input in its first frames.
      fixture.Run("none", 10);
      return fixture;
    }

    // No sprite made from the boss's template is left in the scene.
    private static void AssertNothingShows(string template)
    {
      Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<tk2dSpriteAnimator>(), a => a.name.StartsWith(template));
    }

    private static void Fire(GameFixture fixture, string buttons, int frames)
    {
      fixture.Run(buttons == "" ? "fire" : buttons + "+fire", 1);
      fixture.Run(buttons == "" ? "none" : buttons, frames - 1);
    }

    [Fact]
    public void BloodDemonShotDownDiesAndIsRemoved()
    {
      var fixture = Load("BloodDemon", b => { b.NoControl = true; b.LifeCounter.CurrentLifes = 2; }, DEMON);
      var demon = fixture.Game.Bosses.Single();

      // Sonic booms fired up, toward the demon below the slab.
      fixture.Run("weaponleft", 1);
      Fire(fixture, "up", 80);
      Assert.Equal(1, demon.LifeCounter.CurrentLifes);
      Fire(fixture, "up", 30);

      Assert.True(demon.Dying);
      Assert.Equal(Boss.States.Die, demon.State);
      fixture.Run("none", 180);
      Assert.Empty(fixture.Game.Bosses);
      Assert.Contains("BloodDemon defeated", fixture.Output);
      AssertNothingShows("Demoness");
    }

    [Fact]
    public void EvilCloudShotDownDiesInTwoPartsAndIsRemoved()
    {
      var fixture = Load("EvilCloud", b => b.LifeCounter.CurrentLifes = 1, UNDER_CLOUD);
      var cloud = fixture.Game.Bosses.Single();

      Fire(fixture, "up", 30);

      Assert.Equal(Boss.States.Die, cloud.State);
      // The first part lasts 3 s, the second one clip.
      fixture.Run("none", 170);
      Assert.Equal(Boss.States.DieSecondPart, cloud.State);
      fixture.Run("none", 30);
      Assert.Empty(fixture.Game.Bosses);
      Assert.Contains("EvilCloud defeated", fixture.Output);
      AssertNothingShows("EvilCloud");
    }

    [Fact]
    public void DragonHeadsShotDownDieAndAreRemovedWithTheirNecks()
    {
      var fixture = Load("DragonHead", b => b.LifeCounter.CurrentLifes = 1, DRAGON);
      Assert.Equal(4, fixture.Game.Bosses.Count);

      // Lightning fired up at the heads; each bolt ends on the first heads it meets.
      fixture.Run("weaponright", 1);
      for (int i = 0; i < 6; i++)
        Fire(fixture, "up", 10);
      fixture.Run("none", 60);

      Assert.Empty(fixture.Game.Bosses);
      Assert.Equal(4, Regex.Matches(fixture.Output, "DragonHead defeated").Count);
      AssertNothingShows("Dragon");
    }

    // Its middle is clear of the left wall (x 0..16) while its side overlaps it. The landing is
    // not carried over to the next dive.
    [Fact]
    public void BloodDemonDivingBesideAWallFailsOnlyOnTheFloor()
    {
      var fixture = Load("BloodDemon", b =>
      {
        b.PositionX = 30;
        b.FlowState = Boss.FlowStates.Dive;
        b.State = Boss.States.AttackDiveDescending;
      });
      var demon = fixture.Game.Bosses.Single();
      fixture.RunUntil("none", () => demon.State != Boss.States.AttackDiveDescending, 60);

      Assert.Equal(Boss.States.AttackDiveFail, demon.State);
      // Its top is at the slab's underside, y -16.
      Assert.InRange(demon.PositionY + demon.Height / 2, -24f, 0f);

      demon.State = Boss.States.AttackDiveAscending;
      fixture.RunUntil("none", () => demon.State != Boss.States.AttackDiveAscending, 300);
      fixture.Run("none", 3);
      Assert.Equal(Boss.States.AttackDiveDescending, demon.State);
    }

    // Heads of the boss, unlike lone enemy heads, attack a player out of reach of their bites.
    [Fact]
    public void DragonHeadsSpitFireAtAFarPlayer()
    {
      var fixture = Load("DragonHead", b => { });
      fixture.Run("none", 300);

      Assert.Contains("DragonHead code 1 at", fixture.Output);
    }

    // The clip of a finished bite leaves no mark that cuts short the charge of a later spit.
    [Fact]
    public void ADragonHeadChargesItsSpitAfterABite()
    {
      var fixture = Load("DragonHead", b => { });
      var head = (DragonHead)fixture.Game.Bosses.First();
      fixture.RunUntil("none", () => head.State == Boss.States.Walking, 300);
      head.State = Boss.States.PrepareAttackIce;
      Assert.True(fixture.RunUntil("none", () => head.State == Boss.States.Walking, 600));
      // Its next move is rolled until it is the spit, whatever the other heads call for.
      for (int i = 0; i < 100 && head.State != Boss.States.PrepareAttackFire; i++)
      {
        head.State = Boss.States.Walking;
        head.NextSuperPower = false;
        head.StateTime = 2.1f;
        fixture.Run("none", 1);
      }
      fixture.Run("none", 1);

      Assert.Equal(Boss.States.PrepareAttackFire, head.State);
    }

    // A second hit within Boss.INVINCIBILITY_WINDOW of the first costs nothing.
    [Theory]
    [InlineData(10, 19)]
    [InlineData(80, 18)]
    public void ASecondHitCountsOnlyAfterTheInvincibilityWindow(int framesBetweenShots, int lives)
    {
      var fixture = Load("EvilCloud", b => { }, UNDER_CLOUD);
      var cloud = fixture.Game.Bosses.Single();

      Fire(fixture, "up", framesBetweenShots);
      Fire(fixture, "up", 30);

      Assert.Equal(lives, cloud.LifeCounter.CurrentLifes);
    }

    // With its shield up the demon breaks only to ice-fire that travels the way it faces: thrown
    // from just past its middle, early in a jump toward it, on the player's side.
    [Theory]
    [InlineData("up+right", 19, false)]
    [InlineData("up+left", 20, true)]
    public void AShieldedDemonBreaksOnlyToIceFireFromBehind(string aim, int lives, bool blocked)
    {
      var fixture = Load("BloodDemon", b => b.NoControl = true, DEMON);
      var demon = fixture.Game.Bosses.Single();
      var player = fixture.Player;
      // The player lands back on the slab after the gravity flip. The demon comes as near as it
      // keeps from the player.
      fixture.Run("none", 60);
      demon.PositionY = player.PositionY - 85;
      fixture.Run("weaponright", 1);
      fixture.Run("none", 1);
      fixture.Run("weaponright", 1);
      // Its next move is rolled until it raises the shield.
      for (int i = 0; i < 500 && !fixture.Output.Contains("sound: play activateShield"); i++)
      {
        demon.FlowState = Boss.FlowStates.Transition;
        fixture.Run("none", 1);
      }
      Assert.Equal(Boss.FlowStates.Angry, demon.FlowState);

      fixture.RunUntil("jump", () => player.PositionY <= -55, 30);
      demon.PositionX = player.PositionX - 2;
      fixture.Run("jump+" + aim + "+fire", 1);
      fixture.Run("jump", 30);

      Assert.Equal(lives, demon.LifeCounter.CurrentLifes);
      Assert.Equal(blocked, fixture.Output.Contains("sound: play shield"));
    }

    // At 15 lives the cloud enrages after its intro; then only lightning hurts it.
    [Theory]
    [InlineData("weaponleft", 15, true)]
    [InlineData("weaponright", 14, false)]
    public void AnAngryCloudBlocksAllButLightning(string weapon, int lives, bool blocked)
    {
      var fixture = Load("EvilCloud", b => b.LifeCounter.CurrentLifes = 15, LEVEL_CLOUD);
      var cloud = fixture.Game.Bosses.Single();
      fixture.Run(weapon, 1);
      fixture.RunUntil("none", () => cloud.State == Boss.States.Angry, 400);
      Assert.Equal(Boss.States.Angry, cloud.State);

      for (int i = 0; i < 20 && cloud.LifeCounter.CurrentLifes == 15 && !fixture.Output.Contains("sound: play shield"); i++)
        Fire(fixture, "", 15);

      Assert.Equal(lives, cloud.LifeCounter.CurrentLifes);
      Assert.Equal(blocked, fixture.Output.Contains("sound: play shield"));
    }

    // The start sets AllReady on the heads only once every living head is ready, and a ready head
    // calls the others to the super power.
    [Theory]
    [InlineData(3, false, false)]
    [InlineData(4, false, true)]
    [InlineData(3, true, true)]
    public void DragonHeadsGetAllReadyOnlyOnceEveryLivingHeadIsReady(int readyHeads, bool fourthDies, bool allReady)
    {
      var fixture = Load("DragonHead", b => { });
      var heads = fixture.Game.Bosses.Cast<DragonHead>().ToList();
      if (fourthDies) heads[3].Die();
      for (int i = 0; i < readyHeads; i++)
        heads[i].ReadyForSuperPower = true;

      fixture.Run("none", 1);

      Assert.All(heads.Take(3), h => Assert.Equal(allReady, h.AllReady));
      Assert.Equal(!allReady, heads[3].NextSuperPower);
    }
  }
}
