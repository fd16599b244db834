/*
 * Tests of the player's walking, jumps, slides, snow and ice, gravity flip, weapons, doors and
 * grabs, with direct checks of the wall collision routine, the centre-distance test and the life
 * counter. Scenes are text given to GameFixture. Start runs the ten startup frames, PlayerAt
 * places a player with a weapon count plus the WhitePixel object, and Box wraps a bare 16-px
 * sprite in an Enemy so routines can be called outside a running game. Several tests set statics
 * or player fields directly, and LiveShotsAreCapped restores the one it changes.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts;
using UnityEngine;
using Xunit;
using Attack = Assets.Scripts.Player.AttackStates;

namespace Game.Tests
{
  public class PlayerTests
  {
    // FLOOR's slab with snow from x 96 to 192, ice from 256 to 352 and a hole from 448 to 480 down
    // to a lower world 64 high.
    private const string LEVEL =
      "map 0 -96 16\nlayer Walls\n" +
      "row #..................................#\nrow #..................................#\n" +
      "row #..................................#\nrow #..................................#\n" +
      "row #..................................#\nrow #..................................#\n" +
      "row ######111111####333333######..######\n" +
      "row ############################..######\n" +
      "row #..................................#\nrow #..................................#\n" +
      "row #..................................#\nrow #..................................#\n" +
      "row ####################################\n";

    // The player ignores input for its first 9 updates and lands on the 10th.
    private static GameFixture Start(string scene)
    {
      // Scenes passed here must include a player, since the ten frames are spent on its startup.
      var fixture = new GameFixture(scene);
      fixture.Run("none", 10);
      return fixture;
    }

    private static string PlayerAt(float x, int haveWeapon = 0)
    {
      // Five hearts and three super lives. The WhitePixel object is what the weapon-change bursts
      // clone; they appear as "WhitePixel(Clone)".
      return "player 5 3 " + haveWeapon + "\nobject Player " + x + " 16 32 32\nobject WhitePixel 0 200 1 1\n";
    }

    private static Enemy Box(float x, float y)
    {
      var animator = new GameObject("Box").AddComponent<tk2dSpriteAnimator>();
      animator.transform.position = new Vector3(x, y, 0);
      // The sprite's size is set to 16 by 16, so the box's half-size is 8; the collision rows
      // below rely on this, e.g. 16 + 8 = 24 against the left wall.
      animator.Sprite.size = new Vector3(16, 16, 0);
      return new Enemy(animator);
    }

    [Fact]
    public void WalkTurnCrouchLookUpAndStopAtTheWall()
    {
      var fixture = new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      var player = fixture.Player;
      // The first 9 frames ignore input, so x stays at 64.
      fixture.Run("right", 9);
      Assert.Equal(64, player.PositionX);

      fixture.Run("right", 30);
      // 30 frames cover 60 px, 2 px a frame.
      Assert.Equal(124, player.PositionX, 2);
      Assert.Equal(Player.PlayerStates.Walking, player.PlayerState);
      Assert.Equal("A Walking", player.Animator.CurrentClip.name);
      fixture.Run("left", 1);
      Assert.True(player.Animator.Sprite.FlipX);
      fixture.Run("down", 1);
      Assert.Equal("A Crouching", player.Animator.CurrentClip.name);
      fixture.Run("up", 1);
      Assert.Equal("A Looking Up", player.Animator.CurrentClip.name);
      fixture.Run("none", 1);
      Assert.Equal(Player.PlayerStates.Standing, player.PlayerState);

      fixture.Run("right", 300);
      // The player stops with its right edge on the wall at 560, standing at y 32: the slab top at
      // 16 plus a half-height of 16.
      Assert.Equal(560 - player.Width / 2, player.PositionX, 2);
      Assert.Equal(32, player.PositionY, 2);
      Assert.False(player.Animator.Sprite.FlipX);
    }

    [Fact]
    public void JumpDoubleJumpSlideAndPogoKickWithAllWeaponsHad()
    {
      var fixture = Start(GameFixture.FLOOR + PlayerAt(48, 3));
      var player = fixture.Player;

      fixture.Run("jump", 10);
      Assert.Equal(Player.PlayerStates.Jumping, player.PlayerState);
      // The frame of none between the jumps makes the second press a new one, which starts the
      // double jump.
      fixture.Run("none", 1);
      fixture.Run("jump", 1);
      Assert.Equal(Player.PlayerStates.DoubleJumping, player.PlayerState);
      Assert.Contains("sound: play doubleJump", fixture.Output);
      fixture.Run("none", 60);
      Assert.True(player.Grounded);
      Assert.Equal(32, player.PositionY, 2);

      fixture.Run("down+jump", 1);
      Assert.Equal(Player.PlayerStates.SlideDashing, player.PlayerState);
      // The slide dash moves at twice the walking velocity, and by 30 frames of down it has ended
      // in Crouch between x 150 and 170.
      Assert.Equal(2 * Player.MOVE_VELOCITY, player.VelocityX);
      fixture.Run("down", 30);
      Assert.Equal(Player.PlayerStates.Crouch, player.PlayerState);
      Assert.InRange(player.PositionX, 150, 170);

      fixture.Run("none", 1);
      fixture.Run("jump", 10);
      fixture.Run("none", 1);
      fixture.Run("jump", 1);
      fixture.Run("none", 1);
      // down+jump in the air, after a jump and a double jump, gives the pogo kick: dashing and
      // falling faster than the jump velocity. It lands within 30 frames and stops dashing.
      fixture.Run("down+jump", 1);
      Assert.Equal(Player.PlayerStates.PogoKick, player.PlayerState);
      Assert.True(player.Dashing && player.VelocityY < -Player.JUMPVELOCITY);
      fixture.Run("none", 30);
      Assert.Equal(Player.PlayerStates.Standing, player.PlayerState);
      Assert.False(player.Dashing);
    }

    [Fact]
    public void SnowHalvesTheWalkAndIceKeepsSliding()
    {
      var fixture = Start(LEVEL + PlayerAt(100));
      fixture.Run("right", 30);
      Assert.Equal(146, fixture.Player.PositionX, 2);

      fixture = Start(LEVEL + PlayerAt(256));
      var player = fixture.Player;
      fixture.Run("right", 10);
      fixture.Run("none", 10);
      // On ice the player keeps moving through the 10 frames after right is released, reaching
      // 312.
      Assert.Equal(312, player.PositionX, 2);
      fixture.Run("left", 1);
      // A frame of left does not reverse the slide: VelocityX stays positive.
      Assert.True(player.VelocityX > 0);
      fixture.Run("none", 30);
      // The slide carries on to about the ice's end at 352.
      Assert.InRange(player.PositionX, 352, 356);
    }

    [Fact]
    public void FallingPastTheLowerWorldLineFlipsGravity()
    {
      var fixture = Start(LEVEL + PlayerAt(400));
      var player = fixture.Player;
      // The walk crosses the hole at x 448 to 480 and falls to the lower world. The player lands
      // on the slab's underside at y -32, which is -16 minus a half-height of 16.
      fixture.Run("right", 75);

      Assert.False(player.NormalGravity);
      Assert.True(player.Animator.Sprite.FlipY);
      Assert.True(player.Grounded);
      Assert.Equal(-32, player.PositionY, 2);
      Assert.True(player.PositionX > 480 + player.Width / 2);

      fixture.Run("fire", 1);
      var potion = fixture.Game.Shots.Single();
      // In inverted gravity the potion is first thrown with negative VelocityY.
      Assert.True(potion.VelocityY < 0 && !potion.NormalGravity);
      fixture.Run("none", 20);
      // Within 20 frames the inverted gravity has turned it to positive VelocityY.
      Assert.True(potion.VelocityY > 0);
    }

    // The first shot to reach the enemy kills it; the others pass the dying enemy.
    [Fact]
    public void EachWeaponFiresAndChangingWeaponBurstsInItsColour()
    {
      // Weapon count 3 gives all four weapons. The enemy at x 200 is in the line of every shot.
      var fixture = Start(GameFixture.FLOOR + PlayerAt(48, 3) + "object Enemy1 200 28 24 24\n");
      var types = new[] { Shot.Type.Potion, Shot.Type.LightningPotion, Shot.Type.IceFirePotion, Shot.Type.SonicBoomPlayer };
      var colours = new[] { NESColors.Violet1, NESColors.Blue4, NESColors.Teal1, NESColors.Red1 };
      fixture.Run("none", 15);

      // Each turn fires the current weapon and then steps right, so the loop walks potion,
      // lightning, ice-fire and dash. The fourth step returns to the potion.
      for (int weapon = 0; weapon < 4; weapon++)
      {
        fixture.Run("fire", 1);
        var shot = fixture.Game.Shots.Last();
        Assert.Equal(types[weapon], shot.ShotType);
        Assert.True(shot.VelocityX > 0);

        fixture.Run("weaponright", 1);
        var pixels = Object.FindObjectsOfType<tk2dSpriteAnimator>().Where(a => a.name == "WhitePixel(Clone)").ToList();
        // There are exactly five pixels each time, so the previous burst has gone within the two
        // frames of each turn. Their colour is the one listed for the weapon just fired, the one
        // being left.
        Assert.Equal(5, pixels.Count);
        Assert.All(pixels, p => Assert.Equal(colours[weapon], p.Sprite.color));
      }
      fixture.Run("none", 10);
      Assert.DoesNotContain(Object.FindObjectsOfType<tk2dSpriteAnimator>(), a => a.name == "WhitePixel(Clone)");
      Assert.True(fixture.Game.Enemies.Single().Dying);
      // The first shot's kill gives 100 points and a single enemyDie sound, even though all four
      // shots were fired.
      Assert.Equal(100, MainGameScript2._score);
      Assert.Single(Regex.Matches(fixture.Output, "sound: play enemyDie"));

      fixture.Run("up+fire", 1);
      var up = fixture.Game.Shots.Last();
      // up+fire sends the shot straight up: no horizontal velocity, positive VelocityY.
      Assert.True(up.VelocityX == 0 && up.VelocityY > 0);
    }

    [Fact]
    public void UpAtADoorTakesThePlayerToTheOtherEnd()
    {
      var fixture = Start(GameFixture.FLOOR + GameFixture.PLAYER + "door 64 32 400 32\n");
      var player = fixture.Player;

      // Up at the door's end (64, 32) takes the player to its other end at x 400 and plays the
      // littleDoor sound.
      fixture.Run("up", 10);
      Assert.Equal(400, player.PositionX);
      Assert.Contains("sound: play littleDoor", fixture.Output);
      // The frame of none makes the next up a new press. Up at x 400 brings the player back to 64,
      // so the door works both ways.
      fixture.Run("none", 1);
      fixture.Run("up", 1);
      Assert.Equal(64, player.PositionX);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GrabEndsOnThe41stPressAndAfter5SecondsUnlessCaught(bool caught)
    {
      var fixture = Start(GameFixture.FLOOR + GameFixture.PLAYER);
      var player = fixture.Player;
      System.Func<bool> held = () => caught ? player.WasCaught : player.Grabbed;
      // As the bosses do: a dive catches and paralyses, a grab takes control away.
      System.Action grab = () => { if (caught) player.WasCaught = player.ActivateParalisis = true; else player.Grabbed = true; };

      grab();
      // Each press is one frame of jump then one of none, so 40 presses take 80 frames and the
      // grab still holds.
      for (int press = 0; press < 40; press++)
      {
        fixture.Run("jump", 1);
        fixture.Run("none", 1);
      }
      Assert.True(held());
      fixture.Run("jump", 1);
      fixture.Run("none", 1);
      Assert.False(held());

      grab();
      // After 310 frames with no presses, the grab has ended by itself, while being caught is
      // still held.
      fixture.Run("none", 310);
      Assert.Equal(caught, held());
    }

    // Sides: 0 Left, 1 Right, 2 Top, 3 Bottom, -1 none. FLOOR's walls end at x 16 and 560, its
    // slab spans y -16 to 16.
    [Theory]
    [InlineData(26, 60, -300, 0, true, 0, 24, 60, false)]
    [InlineData(550, 60, 300, 0, true, 1, 552, 60, false)]
    [InlineData(100, 26, 0, -300, true, 3, 100, 24, true)]
    [InlineData(100, 26, 0, -300, false, 3, 100, 24, false)]
    [InlineData(100, -26, 0, 300, true, 2, 100, -24, false)]
    [InlineData(100, -26, 0, 300, false, 2, 100, -24, true)]
    [InlineData(100, 60, 0, -300, true, -1, 100, 60, false)]
    public void CollisionStopsAtTheSideHitAndGroundsOnTheFloorOfItsGravity(float x, float y, float vx, float vy,
      bool normalGravity, int side, float placedX, float placedY, bool grounded)
    {
      // The fixture is built only to load FLOOR's map; the box is tested outside any frame.
      new GameFixture(GameFixture.FLOOR + GameFixture.PLAYER);
      var box = Box(x, y);
      box.NormalGravity = normalGravity;
      // Grounded is set true beforehand, so the last row shows it is cleared when no floor is hit.
      box.Grounded = true;
      box.VelocityX = vx;
      box.VelocityY = vy;

      // The four flags are left, right, top, bottom. The box is pushed out against the side hit,
      // and its velocity on that axis is zeroed. Grounded is true only when the side hit is the
      // floor for its gravity: bottom with normal gravity, top with inverted.
      bool[] contacts = Collisions.CheckCollisionWallsGeneral(Host.Program.FRAME, box);

      Assert.Equal(Enumerable.Range(0, 4).Select(i => i == side), contacts);
      Assert.Equal(placedX, box.PositionX, 2);
      Assert.Equal(placedY, box.PositionY, 2);
      // Velocity remains only in the no-hit row. In every hit row the one non-zero velocity is
      // zeroed.
      Assert.Equal(side < 0, box.VelocityX != 0 || box.VelocityY != 0);
      Assert.Equal(grounded, box.Grounded);
    }

    [Theory]
    [InlineData(5, 5, true, true)]
    [InlineData(5, 5, false, false)]
    [InlineData(20, 5, true, false)]
    [InlineData(20, 5, false, true)]
    [InlineData(5, 20, false, true)]
    public void CRPWithMeTellsWhetherTheCentresAreCloserThanDxAndDy(float x, float y, bool inside, bool expected)
    {
      // Both dx and dy are 10. With inside true it answers whether both centre distances are under
      // 10. With inside false it gives the opposite, e.g. (20, 5) is outside and so yields true.
      Assert.Equal(expected, Box(0, 0).CRPWithMe(Box(x, y), 10, 10, inside));
    }

    [Fact]
    public void LostLifeStopsAtZeroAndGainLifeAtTheMaximum()
    {
      // The counter starts at 1 life of a maximum of 5.
      var counter = new Counter(5, 1);
      Assert.Equal(0, counter.LostLife());
      // LostLife returns the lives left and never goes below 0.
      Assert.Equal(0, counter.LostLife());
      // GainLife(9) is capped at the maximum of 5.
      counter.GainLife(9);
      Assert.Equal(5, counter.CurrentLifes);
    }

    // Eight presses in a quarter of a second; the ice-fire is held back by its cooldown, which
    // also runs from the start.
    [Theory]
    [InlineData(Attack.NormalPotion, false, 3)]
    [InlineData(Attack.NormalPotion, true, 4)]
    [InlineData(Attack.Lightning, false, 1)]
    [InlineData(Attack.Lightning, true, 2)]
    [InlineData(Attack.IceFire, false, 1)]
    [InlineData(Attack.IceFire, true, 2)]
    [InlineData(Attack.Dash, false, 3)]
    public void LiveShotsAreCapped(Attack weapon, bool newGamePlus, int cap)
    {
      var fixture = Start(GameFixture.FLOOR + PlayerAt(48, 3));
      // The weapon is set directly rather than stepped to with the weapon buttons.
      fixture.Player.AttackState = weapon;
      fixture.Run("none", 15);
      // newGamePlusActive is static. The finally block sets it back to false so later tests see it
      // off even if a frame throws.
      MainGameScript2.newGamePlusActive = newGamePlus;
      try
      {
        for (int press = 0; press < 8; press++)
        {
          fixture.Run("fire", 1);
          fixture.Run("none", 1);
        }
      }
      finally
      {
        MainGameScript2.newGamePlusActive = false;
      }
      // Every shot fired in the 16 frames is still alive, so the list length is the cap, e.g. 3
      // potions, or 4 in new game plus.
      Assert.Equal(cap, fixture.Game.Shots.Count);
    }

    [Theory]
    [InlineData(0, Attack.NormalPotion, "weaponright", Attack.NormalPotion)]
    [InlineData(1, Attack.Lightning, "weaponright", Attack.NormalPotion)]
    [InlineData(1, Attack.NormalPotion, "weaponleft", Attack.Lightning)]
    [InlineData(2, Attack.NormalPotion, "weaponleft", Attack.IceFire)]
    [InlineData(2, Attack.IceFire, "weaponright", Attack.NormalPotion)]
    [InlineData(3, Attack.NormalPotion, "weaponleft", Attack.Dash)]
    [InlineData(3, Attack.Dash, "weaponright", Attack.NormalPotion)]
    public void HoldingAWeaponButtonStepsOnceThroughTheWeaponsHad(int haveWeapon, Attack from, string button, Attack to)
    {
      // With weapon count 0 only the potion is had, so weaponright stays on it.
      var fixture = Start(GameFixture.FLOOR + PlayerAt(48, haveWeapon));
      fixture.Player.AttackState = from;
      // Holding the button for 5 frames steps once, e.g. Dash to NormalPotion with weaponright,
      // wrapping past the last weapon had.
      fixture.Run(button, 5);
      Assert.Equal(to, fixture.Player.AttackState);
    }
  }
}
