/*
 * Checks that a level text with a fairy, a mayor NPC, a Demoness boss and an arena spawns each of
 * them, and that running the right input moves the player, fairy and boss.
 */
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Bosses;
using Assets.Scripts.NPC;
using Xunit;

namespace Game.Tests
{
  public class StartTests
  {
    [Fact]
    public void StartCreatesThePlayerFairyNPCAndBossAndUpdateMovesThem()
    {
      // The fairy's first number, 20, matches the bound its position check must exceed.
      var fixture = new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER +
        "object Fäy 20 40 16 16\nobject MayorJorge 300 32 32 32\nobject Demoness 400 16 48 48\narena 16 560 60\n");
      var player = fixture.Player;
      // Start positions are read before Run so the later checks measure movement.
      float startX = player.PositionX;
      var boss = fixture.Game.Bosses.Single();
      float bossX = boss.PositionX;

      fixture.Run("right", 150);

      Assert.True(player.PositionX > startX + 20);
      Assert.NotNull(fixture.Game.Fairy);
      Assert.True(fixture.Game.Fairy.PositionX > 20);
      Assert.IsType<MayorJorge>(fixture.Game.NPCs.Single());
      // The Demoness object line yields a boss of type BloodDemon.
      Assert.IsType<BloodDemon>(boss);
      Assert.NotEqual(bossX, boss.PositionX);
    }
  }
}
