/*
 * Plays a short ninja sequence: he stands until the player touches him, dashes right, rises in two
 * jump phases, attacks and vanishes, deleting himself at the end. Movement steps end on distance
 * from his start point, while the attack and vanish steps wait for clips through
 * _animationFinished. If the player gets more than 100 units past him without touching him, he is
 * deleted and the sequence never plays. UpdateNPC returns 1 on the update the attack clip
 * finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
  public class Selaik : NPC
  {
    private bool _animationFinished;

    /// <summary>
    /// Starting position; the dash and jump thresholds are measured from it.
    /// </summary>
    private float _initialX;
    private float _initialY;

    private readonly System.Random random = new System.Random();

    public Selaik()
    {
      var gameObject = GameObject.Find("Ninja");
      Animator = gameObject.GetComponent<tk2dSpriteAnimator>();
      Animator.gameObject.SetActive(true);
      Animator.Play("Standing");
      NPCState = State.Standing;

      PositionX = Animator.transform.position.x;
      PositionY = Animator.transform.position.y;

      _initialX = PositionX;
      _initialY = PositionY;
    }

    public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
    {
      var res = 0;

      switch (NPCState)
      {
        case State.Standing:
          // Overlap test between the player and this NPC, with the 50 and 100 sizes passed in.
          if (Collisions.CRPBetweenChars(player, this, 50, 100))
            NPCState = State.Running;
          else if (player.PositionX > PositionX + 100)
            ToBeDeleted = true;
          break;
        case State.Running:
          // Set on every running update, marking this NPC as met at index 8.
          MainGameScript2.NPCObtained[8] = true;
          VelocityX = 120f;
          VelocityY = 0f;

          // At 120 units per second, the 60-unit dash takes about half a second.
          if (PositionX > _initialX + 60)
            NPCState = State.JumpStart;
          break;
        case State.JumpStart:
          // Rising at 120 units per second, the 20-unit JumpStart phase takes about a sixth of a
          // second, and reaching 70 above the start takes about 0.58 seconds in all.
          VelocityY = 120f;
          VelocityX = 10f;
          if (PositionY > _initialY + 20)
            NPCState = State.JumpLoop;
          break;
        case State.JumpLoop:
          VelocityY = 120f;
          VelocityX = 10f;
          if (PositionY > _initialY + 70)
            NPCState = State.JumpAttackStart;
          break;
        case State.JumpAttackStart:
          VelocityY = 5f;
          VelocityX = 5f;
          if (_animationFinished)
          {
            // Signals the caller on this one update only, since res starts at 0 on each call.
            res = 1;
            _animationFinished = false;
            NPCState = State.JumpAttackEnd;
          }
          break;
        case State.JumpAttackEnd:
          VelocityY = 5f;
          VelocityX = 5f;
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.JumpDisappear;
          }
          break;
        case State.JumpDisappear:
          VelocityY = 5f;
          VelocityX = 5f;
          if (_animationFinished)
          {
            _animationFinished = false;
            ToBeDeleted = true;
          }
          break;
      }
      return res;
    }

    protected override void ApplyGravityByType(float deltaTime)
    {
    }

    protected override bool[] DetectCollisionByType(float deltaTime)
    {
      return new bool[4];
    }

    protected override void RenderNPCByType()
    {
      switch (NPCState)
      {
        case State.Standing:
          Animator.Play("Standing");
          break;
        case State.Running:
          Animator.Play("Running");
          break;
        case State.JumpStart:
          Animator.Play("JumpStart");
          // Only the jump states attach the completion hook here; Standing and Running attach
          // none.
          Animator.AnimationCompleted = (x, y) => _animationFinished = true;
          break;
        case State.JumpLoop:
          Animator.Play("JumpLoop");
          Animator.AnimationCompleted = (x, y) => _animationFinished = true;
          break;
        case State.JumpAttackStart:
          Animator.Play("JumpAttackStart");
          Animator.AnimationCompleted = (x, y) => _animationFinished = true;
          break;
        case State.JumpAttackEnd:
          Animator.Play("JumpAttackEnd");
          Animator.AnimationCompleted = (x, y) => _animationFinished = true;
          break;
        case State.JumpFalling:
          Animator.Play("JumpFalling");
          Animator.AnimationCompleted = (x, y) => _animationFinished = true;
          break;
        case State.JumpDisappear:
          Animator.Play("JumpDisappear");
          Animator.AnimationCompleted = (x, y) => _animationFinished = true;
          break;
      }
    }
  }
}
