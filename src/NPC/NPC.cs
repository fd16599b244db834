/*
 * Base for the scripted characters. Update decides whether an NPC is close enough to the player to
 * run, calls the subclass's UpdateNPC for its state logic, then moves the sprite by its velocity
 * and lets the subclass pick an animation. Subclasses supply the gravity, collision and rendering
 * hooks, and the int from UpdateNPC is passed straight back to the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
  public abstract class NPC : Character
  {
    private State _state;

    public NPC()
    {
    }

    public enum State
    {
      Walking,
      Running,
      Sleeping,
      Standing,
      SwingingFar,
      Stopping,
      ListeningToCat,
      SwingingNear,
      JumpStart,
      JumpLoop,
      JumpAttackStart,
      JumpAttackEnd,
      JumpFalling,
      JumpDisappear,
      Sitting,
      StandingUp,
      Thanking,
      Speaking,
      PickingUpCrane,
      SpellStart,
      SpellLoop,
      SpellEnd,
      SummoningStart,
      SummoningLoop,
      SummoningEnd,
      Urging,
      Dead,
      Recovering,
      Recovered,
      Smiling,
      FightingA,
      FightingB,
      Chest,
      Surprise,
      Sneezing,
      Appearing,
      Disappearing,
      Healing,
      Trapped,
      Unchained,
      TouchingGround,
      Flying,
      ChargingStart,
      ChargingLoop,
      Waiting,
      GoodByeKiss,
      GobanFlying
    }

    /// <summary>
    /// Builds a box the size of the current sprite's bounds. Normally the box is centered on the
    /// position, so a 40 by 60 sprite at (100, 50) gives x 80, y 20; with UseNotCenteredShot it is
    /// shifted by the bounds' own center offset.
    /// </summary>
    public override Rect GetRect2()
    {
      var rect = new Rect();

      var width = Animator.Sprite.GetBounds().size.x;
      var height = Animator.Sprite.GetBounds().size.y;

      if (UseNotCenteredShot)
      {
        rect.x = PositionX + (Animator.Sprite.GetBounds().center.x) - (width / 2f);
        rect.y = PositionY + (Animator.Sprite.GetBounds().center.y) - (height / 2f);
        rect.width = width;
        rect.height = height;
      }
      else {
        rect.x = PositionX - (width / 2f);
        rect.y = PositionY - (height / 2f);
        rect.width = width;
        rect.height = height;
      }
      return rect;
    }

    public int Update(float deltaTime, Player player, List<Shot> shotList)
    {
      // NPCs more than 864 units away horizontally or 480 vertically are frozen and not rendered,
      // and return 0. Kylem and JoanAndTony are exempt.
      if (
        (
          Math.Abs(PositionX - player.PositionX) > 864f ||
          Math.Abs(PositionY - player.PositionY) > 480f) && !(this is Kylem) && !(this is JoanAndTony))
        return 0;

      var res = UpdateNPC(deltaTime, player, shotList);
      NPCCollisionsAndMovements(deltaTime);

      return res;
    }

    public abstract int UpdateNPC(float deltaTime, Player player, List<Shot> shotList);

    private void NPCCollisionsAndMovements(float deltaTime)
    {
      // Position is read back from the transform first, so moves made directly to the transform
      // are kept before velocity is added.
      PositionX = Animator.transform.position.x;
      PositionY = Animator.transform.position.y;

      ApplyGravityByType(deltaTime);
      // The returned flags are not used here.
      DetectCollisionByType(deltaTime);

      PositionX += VelocityX * deltaTime;
      PositionY += VelocityY * deltaTime;
      // z is taken from the transform, so depth set by a subclass survives.
      Animator.transform.position = new Vector3(PositionX, PositionY, Animator.transform.position.z);
      RenderNPCByType();
    }

    protected abstract void ApplyGravityByType(float deltaTime);
    protected abstract bool[] DetectCollisionByType(float deltaTime);

    protected abstract void RenderNPCByType();

    public State NPCState
    {
      get { return _state; }
      set { _state = value; }
    }
  }
}
