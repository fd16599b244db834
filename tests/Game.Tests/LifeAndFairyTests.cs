/*
 * Tests of the player's hearts, deaths, revives and game over, and of the fairy's charged dash.
 * Each test loads a text scene into GameFixture and runs frames with named buttons held. Most
 * scenes put the Demoness in her intro so that walking right decides when she is touched. Results
 * are read from player and game state, and from the "sound: play" lines the fixture collects in
 * its output, which Count tallies.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts;
using Xunit;

namespace Game.Tests
{
  public class LifeAndFairyTests
  {
    // The Demoness stands 64 px right of the player; the fairy starts behind the player.
    private const string DEMONESS = "object Demoness 112 16 48 48\narena 16 560 60\n";
    private const string FAIRY = "object Fäy 20 40 16 16\n";

    /// <summary>
    /// A scene with the Demoness held in her intro (NoControl), so she stands still and her
    /// random moves don't decide when she is touched.
    /// </summary>
    private static GameFixture BossScene(string player, string extra = "", bool lowerWorld = false)
    {
      // The player line comes first and gives hearts, super lives and weapons had, e.g. "player 1
      // 3 0" is one heart with three super lives, so one touch kills and the revive leaves two.
      string scene = player + "object Player 48 16 32 32\n" + DEMONESS + extra;
      // Under the slab, upside down.
      if (lowerWorld) scene = scene.Replace(" 16 32 32", " -48 32 32").Replace(" 16 48 48", " -48 48 48").Replace(" 40 16 16", " -40 16 16");
      var fixture = new GameFixture(GameFixture.FLOOR + scene);
      // Single() throws unless the scene holds exactly one boss. NoControl is set before any frame
      // runs, so she never takes a step of her own.
      fixture.Game.Bosses.Single().NoControl = true;
      return fixture;
    }

    private static int Count(string output, string text)
    {
      // The text is escaped so it matches literally; an output line such as "playerJump (1)" would
      // otherwise be read as a regex group.
      return Regex.Matches(output, Regex.Escape(text)).Count;
    }

    [Fact]
    public void TouchingABossCostsAHeartWithKnockbackAndABlink()
    {
      var fixture = BossScene("player 5 3 0\n");
      var player = fixture.Player;

      // hitX is taken on the frame the heart is lost, so the next 20 frames show the knockback: x
      // must fall by more than 10 even though right is still held.
      Assert.True(fixture.RunUntil("right", () => player.LifeCounter.CurrentLifes < 5, 120));
      float hitX = player.PositionX;
      fixture.Run("right", 20);

      Assert.Equal(4, player.LifeCounter.CurrentLifes);
      // Exactly one hurt sound means the invincibility after the hit keeps the still-touching boss
      // from taking a second heart.
      Assert.Equal(1, Count(fixture.Output, "sound: play playerHurt"));
      Assert.Equal(Player.PlayerStates.BeingHit, player.PlayerState);
      Assert.True(player.Invincible);
      Assert.True(player.PositionX < hitX - 10, "knocked back against the held direction");
    }

    [Fact]
    public void FiveHitsKill()
    {
      var fixture = BossScene("player 5 3 0\n");
      var player = fixture.Player;

      // Each hit knocks the player back; it waits out the invincibility, then walks in again.
      for (int hearts = 4; hearts > 0; hearts--)
      {
        // The loop waits for hearts 4, 3, 2 and 1 in turn, idling 140 frames after each. The fifth
        // touch, at one heart, is the one awaited after the loop.
        Assert.True(fixture.RunUntil("right", () => player.LifeCounter.CurrentLifes == hearts, 120));
        fixture.Run("none", 140);
      }
      Assert.True(fixture.RunUntil("right", () => player.Dead, 120));

      Assert.Equal(5, Count(fixture.Output, "sound: play playerHurt"));
      Assert.Equal(0, player.LifeCounter.CurrentLifes);
      Assert.Equal(Player.PlayerStates.Die, player.PlayerState);
      // The clip is checked a frame after the state, once the Die state has had an update to start
      // it.
      fixture.Run("none", 1);
      Assert.Equal("A Dying", player.Animator.CurrentClip.name);
    }

    // The fairy hovers on the player's head side: above it, or below it in the lower world.
    [Theory]
    [InlineData(false, "A Waking Up", false)]
    [InlineData(true, "Reviving", false)]
    [InlineData(true, "Reviving", true)]
    public void TheDyingClipEndsInAReviveThatRefillsTheHeartsAndCostsASuperLife(bool withFairy, string wakingClip, bool lowerWorld)
    {
      // With the fairy the revive plays "Reviving", without it "A Waking Up". In both cases the
      // super life is taken once: 3 drops to 2 by the Waking state and is still 2 after the
      // revive.
      var fixture = BossScene("player 1 3 0\n", withFairy ? FAIRY : "", lowerWorld);
      var player = fixture.Player;
      Assert.True(fixture.RunUntil("right", () => player.Dead, 120));
      Assert.True(fixture.RunUntil("none", () => player.PlayerState == Player.PlayerStates.Waking, 60));
      Assert.Equal(2, player.SuperLifeCounter.CurrentLifes);

      // The result is kept rather than asserted at once, so that the fairy's side is read on the
      // same frame the clip appears.
      bool wakingClipPlayed = fixture.RunUntil("none", () => player.Animator.CurrentClip.name == wakingClip, 120);
      if (withFairy) Assert.Equal(lowerWorld, fixture.Game.Fairy.PositionY < player.PositionY);
      Assert.True(fixture.RunUntil("none", () => !player.Dead, 180));

      Assert.True(wakingClipPlayed);
      Assert.Equal(Player.MAX_LIFES, player.LifeCounter.CurrentLifes);
      Assert.Equal(2, player.SuperLifeCounter.CurrentLifes);
      Assert.False(player.ToBeDeleted);
      // Only the fairy's revive plays the gain-life sound; the hearts are refilled either way.
      Assert.Equal(withFairy, fixture.Output.Contains("sound: play gainLifePlayer"));
      fixture.Run("left", 30);
      Assert.NotEqual(Player.PlayerStates.Waking, player.PlayerState);
      Assert.True(player.PositionX < 60, "the player walks again");
    }

    [Fact]
    public void TheLastSuperLifeEndsInGameOver()
    {
      var fixture = BossScene("player 1 1 0\n");
      var player = fixture.Player;
      Assert.True(fixture.RunUntil("right", () => player.Dead, 120));

      // With "player 1 1 0" the one death uses the last super life, so GameOver must come within
      // 60 frames. The 120 frames of left afterwards show that the player neither revives nor
      // moves out of Die.
      Assert.True(fixture.RunUntil("none", () => fixture.Game.GameOver, 60));
      fixture.Run("left", 120);

      Assert.Contains("Game over", fixture.Output);
      Assert.Equal(0, player.SuperLifeCounter.CurrentLifes);
      Assert.True(player.Dead);
      Assert.Equal(Player.PlayerStates.Die, player.PlayerState);
    }

    [Fact]
    public void ReachingTenThousandPointsGivesASuperLife()
    {
      var fixture = new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      fixture.Run("none", 12);
      // The static score is set directly after the startup frames. Two frames later super lives go
      // from 3 to 4, and a single 1up sound shows the reward is not given again while the score
      // stays at 10000.
      MainGameScript2._score = 10000;

      fixture.Run("none", 2);

      Assert.Equal(4, fixture.Player.SuperLifeCounter.CurrentLifes);
      Assert.Equal(1, Count(fixture.Output, "sound: play 1up"));
    }

    [Fact]
    public void HoldingFireChargesTheFairyAndItsDashTakesTwoLivesOffABoss()
    {
      // The Demoness at x 240 is out of the player's reach, so only the fairy's dash can hurt her.
      var fixture = new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER + FAIRY +
        "object Demoness 240 16 48 48\narena 16 560 60\n");
      var fairy = fixture.Game.Fairy;
      var boss = fixture.Game.Bosses.Single();
      boss.NoControl = true;
      fixture.Run("none", 12);

      // Holding fire only charges: after 80 frames the fairy is Charging, not dashing, and the
      // boss is untouched. Releasing fire starts the dash on the next frame.
      fixture.Run("fire", 80);
      Assert.Equal(Fairy.StateFairy.Charging, fairy.State);
      Assert.False(fairy.Dashing);
      Assert.Equal(MainGameScript2.BLOOD_DEMON_LIFES, boss.LifeCounter.CurrentLifes);

      fixture.Run("none", 1);
      Assert.True(fairy.Dashing);
      Assert.True(fixture.RunUntil("none", () => !fairy.Dashing, 120));

      Assert.Equal(MainGameScript2.BLOOD_DEMON_LIFES - 2, boss.LifeCounter.CurrentLifes);
      Assert.Equal(1, Count(fixture.Output, "sound: play bossHurt"));
    }

    [Fact]
    public void AFairyOnItsDashWhenThePlayerDiesEndsTheDashBeforeTheRevive()
    {
      // Fire held for 80 frames charges the fairy. The walk right that follows releases fire,
      // which launches the dash, and the one-heart player dies on the boss while it is still under
      // way.
      var fixture = BossScene("player 1 3 0\n", FAIRY);
      var player = fixture.Player;
      var fairy = fixture.Game.Fairy;
      fixture.Run("none", 12);
      fixture.Run("fire", 80);

      Assert.True(fixture.RunUntil("right", () => player.Dead, 60));
      Assert.True(fairy.Dashing);
      Assert.True(fixture.RunUntil("none", () => !player.Dead, 600));
      // After the revive, fire charges again from Charging, so the dash that was running at the
      // death has ended.
      fixture.Run("fire", 30);

      Assert.False(fairy.Dashing);
      Assert.Equal(Fairy.StateFairy.Charging, fairy.State);
    }
  }
}
