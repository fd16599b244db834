using System.Linq;
using Assets.Scripts;
using Assets.Scripts.NPC;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class NPCTests
  {
    // The player (centre 64, 32) with 3 hearts of 5 and all four weapons.
    private const string PLAYER = "player 3 3 3\nobject Player 48 16 32 32\n";
    // The player starts under the slab, in the lower world.
    private const string LOWER_PLAYER = "player 3 3 3\nobject Player 48 -48 32 32\n";

    private static GameFixture Load(string player, string objects)
    {
      // FLOOR comes first, so the map is in place before the player and objects are read.
      return new GameFixture(GameFixture.FLOOR + player + objects);
    }

    private static NPC Npc<T>(GameFixture fixture) where T : NPC
    {
      // The NPC of type T is returned typed as NPC. Single() throws if there is none or more than
      // one of that type.
      return fixture.Game.NPCs.OfType<T>().Single();
    }

    [Theory]
    [InlineData("object IndyDog 100 32 32 32\nobject Fäy 20 40 16 16", "none", 1400, NPC.State.Recovered, 0)]
    [InlineData("object MayorJorge 100 32 32 32", "none", 1, NPC.State.Urging, 1)]
    [InlineData("object SocksieCat 100 24 24 16", "none", 1, NPC.State.Running, 2)]
    [InlineData("object Kawet 66 32 32 32", "none", 1, NPC.State.Surprise, 4)]
    [InlineData("object Ninja 100 32 32 32", "none", 1, NPC.State.Running, 8)]
    [InlineData("object Alchemist 120 32 32 32", "none", 1, NPC.State.StandingUp, 10)]
    [InlineData("object Angel 64 102 32 32", "up+fire", 8, NPC.State.Unchained, 12)]
    public void NPCReactsToThePlayerAndRecordsTheMeeting(string objects, string buttons, int frames, NPC.State state, int slot)
    {
      // Single() requires each case's scene to hold exactly one NPC. The Fäy object in the IndyDog
      // case is not counted among the NPCs.
      var fixture = Load(PLAYER, objects);
      var npc = fixture.Game.NPCs.Single();
      // Lightning, for the angel's chains (the player takes no input in its first nine frames).
      fixture.Run("none", 10);
      fixture.Run("weaponright", 1);
      fixture.Run(buttons, frames);

      Assert.Equal(state, npc.NPCState);
      Assert.True(MainGameScript2.NPCObtained[slot]);
      // Only the slot of the NPC just met is set, e.g. 12 for the Angel.
      Assert.Equal(1, MainGameScript2.NPCObtained.Count(met => met));
    }

    [Fact]
    public void RunningFiguresRunLeftOnceThePlayerIsWithin400()
    {
      // The player's centre is at x 64. RunningNPC1 at 300 is 236 away, inside 400, so it runs: 30
      // frames bring it to 240, 2 px a frame. RunningNPC2 at 500 is 436 away and never moves.
      var fixture = Load(PLAYER, "object RunningNPC1 300 32 32 32\nobject RunningNPC2 500 32 32 32\n");

      fixture.Run("none", 30);

      Assert.Equal(240, fixture.Game.NPCs[0].PositionX, 1);
      Assert.Equal(500, fixture.Game.NPCs[1].PositionX);
    }

    [Fact]
    public void BoardPlayersFlipTheBoardAfterTwoSecondsAndKillTheEnemyBeside()
    {
      var fixture = Load(PLAYER, "object JoanAndTony 100 32 48 32\nobject Enemy1 130 28 24 24\n");
      var enemy = fixture.Game.Enemies.Single();

      // At 110 frames the meeting is recorded but the enemy is still alive; the printed board flip
      // and the kill come by frame 190.
      fixture.Run("none", 110);
      Assert.True(MainGameScript2.NPCObtained[3]);
      Assert.False(enemy.Dying);

      fixture.Run("none", 80);
      Assert.Contains("JoanAndTony code 5 at (100, 32)", fixture.Output);
      Assert.True(enemy.Dying);
    }

    [Fact]
    public void KnightRunsLeftAndTheEnemyHeKillsGoesWithItsDyingClip()
    {
      // The "clip Dying" line supplies the enemy's dying clip, which the comment below times at 1
      // s.
      var fixture = Load(PLAYER, "clip Dying 12 12\nobject MiguelKnight 200 32 32 32\nobject Enemy1 150 28 24 24\n");
      var knight = Npc<MiguelKnight>(fixture);
      var enemy = fixture.Game.Enemies.Single();

      fixture.Run("none", 110);
      Assert.Equal(NPC.State.Standing, knight.NPCState);

      fixture.Run("none", 40);
      Assert.True(MainGameScript2.NPCObtained[5]);
      Assert.Equal(NPC.State.FightingA, knight.NPCState);
      Assert.True(enemy.Dying);

      // The dying clip lasts 1 s: the enemy stays until it ends.
      fixture.Run("none", 30);
      // Assert.Same shows the very same enemy is still listed 30 frames into its dying clip.
      Assert.Same(enemy, fixture.Game.Enemies.Single());
      fixture.Run("none", 20);
      Assert.Empty(fixture.Game.Enemies);
      // By 50 frames the enemy has left the list, and Find returning null shows its GameObject has
      // been destroyed too.
      Assert.Null(GameObject.Find("Enemy1"));
    }

    [Fact]
    public void HealerAppearsSpeaksAndRefillsTheHearts()
    {
      // The healer stands 16 px right of the player's centre. The player starts at 3 of 5 hearts,
      // so the refill is visible.
      var fixture = Load(PLAYER, "object AmorHealer 80 32 32 32\n");
      var healer = Npc<AmorHealer>(fixture);

      fixture.Run("none", 1);
      Assert.Equal(NPC.State.Appearing, healer.NPCState);
      Assert.True(MainGameScript2.NPCObtained[6]);

      fixture.Run("none", 360);
      // 360 frames after she appears, the hearts are full at 5 and the paralysis she imposed has
      // been lifted.
      Assert.Equal(5, fixture.Player.LifeCounter.CurrentLifes);
      Assert.False(fixture.Player.ActivateParalisis);
      Assert.Contains("sound: play gainLifePlayer", fixture.Output);
    }

    [Fact]
    public void ElfMetInTheLowerWorldMakesThePlayerInvincible()
    {
      // Both stand under the slab. The 10 idle frames cover the player's startup, then 60 frames
      // of right walk toward the elf.
      var fixture = Load(LOWER_PLAYER, "object TannElf 220 -32 32 32\n");

      fixture.Run("none", 10);
      fixture.Run("right", 60);
      fixture.Run("none", 300);

      // Gravity stays inverted, so the effect on InvincibilityTime does not depend on the player
      // leaving the lower world.
      Assert.False(fixture.Player.NormalGravity);
      Assert.True(MainGameScript2.NPCObtained[9]);
      Assert.True(fixture.Player.InvincibilityTime < -20);
    }

    [Fact]
    public void KylemDropsToTheFloorWhenGravityFlipsAndFleesWhenThePlayerIsAbove()
    {
      var fixture = Load(LOWER_PLAYER, "object KylemBackGround 100 80 32 32\nobject KylemRunning 100 -32 32 32\n" +
        "object KylemBanana 100 90 32 32\nobject Spider 0 200 16 16\ndoor 64 -32 300 32\n");
      var kylem = Npc<Kylem>(fixture);

      // For 40 frames, while the player is below the slab, Kylem is in Running but stays at x 100.
      fixture.Run("none", 40);
      Assert.Equal(NPC.State.Running, kylem.NPCState);
      Assert.Equal(100, kylem.PositionX);

      // The door runs from (64, -32) under the slab to (300, 32) on top, so pressing up puts the
      // player above.
      fixture.Run("up", 1);
      fixture.Run("none", 40);
      fixture.Run("right", 20);
      fixture.Run("none", 10);

      Assert.True(MainGameScript2.NPCObtained[7]);
      Assert.True(kylem.PositionX > 150);
    }

    [Fact]
    public void AlchemistCastsHisSpellOnlyWithTheFourItems()
    {
      // The "items" line supplies the items held; the second fixture below omits item 4.
      var fixture = Load(PLAYER, "object Alchemist 120 32 32 32\nitems 1 2 3 4\n");

      fixture.Run("none", 700);

      Assert.True(MainGameScript2.NPCObtained[10]);
      Assert.Contains("Prometheus code 3 at (120, 32)", fixture.Output);
      Assert.Contains("Prometheus code 2 at (120, 32)", fixture.Output);

      fixture = Load(PLAYER, "object Alchemist 120 32 32 32\nitems 1 2 3\n");
      fixture.Run("none", 700);
      // With only three items, the printed Prometheus code 2 never appears.
      Assert.DoesNotContain("Prometheus code 2", fixture.Output);
    }

    [Fact]
    public void FreedBrinChargesLeftAndClearsThePlatfsTilesSheRunsThrough()
    {
      // Platfs tiles at x 128..160 in her way (y 16..48), and one at x 128 above them.
      var fixture = Load(PLAYER, "object BrinAmazon 200 32 32 32\nlayer Platfs\nrow\nrow\nrow\nrow ........#\n" +
        "row ........##\nrow ........##\nrow\nrow\nrow\nrow\nrow\n");
      // map is read from MainGameScript2.tileMap only after Load, so it is this scene's map.
      var brin = Npc<BrinAmazon>(fixture);
      var map = MainGameScript2.tileMap;
      int platfs = map.GetLayerIndex("Platfs");

      // The 10 idle frames cover the player's startup. weaponright selects lightning, and one
      // frame of fire shoots the chains that free her.
      fixture.Run("none", 10);
      fixture.Run("weaponright", 1);
      fixture.Run("fire", 1);
      fixture.Run("none", 20);
      Assert.Equal(NPC.State.Unchained, brin.NPCState);
      Assert.True(MainGameScript2.NPCObtained[11]);

      fixture.Run("none", 250);

      Assert.Equal(NPC.State.ChargingLoop, brin.NPCState);
      Assert.True(brin.PositionX < 128);
      // GetTile's second index counts rows from the bottom, so the last of the 11 listed rows is
      // 0. The two ## rows are 5 and 6, columns 8 and 9, and all four now read -1.
      Assert.Equal(new[] { -1, -1, -1, -1 }, new[] { map.GetTile(8, 5, platfs), map.GetTile(9, 5, platfs), map.GetTile(8, 6, platfs), map.GetTile(9, 6, platfs) });
      // The single tile above at row 7 still reads 0, so only tiles in her path are cleared.
      Assert.Equal(0, map.GetTile(8, 7, platfs));
    }

    [Theory]
    [InlineData(900, 32, true)]
    [InlineData(1000, 32, false)]
    [InlineData(100, 600, false)]
    public void NPCsFartherThan864AcrossOr480UpAreFrozen(int x, int y, bool updated)
    {
      // Worked against the player's centre (64, 32). x 900 is 836 across, inside 864, so the dog
      // updates. x 1000 is 936 across and frozen. y 600 is 568 up, over 480, and frozen.
      var fixture = Load(PLAYER, string.Format("object IndyDog {0} {1} 32 32\nobject Fäy 20 40 16 16\n", x, y));

      fixture.Run("none", 1);

      // Slot 0 is set only if the dog had an update in that single frame.
      Assert.Equal(updated, MainGameScript2.NPCObtained[0]);
    }
  }
}
