/*
 * Moves a sprite passed in by the caller leftward at 120 units per second once the player has come
 * within range, playing the animator's default clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
  public class RunningGenericNPC : NPC
  {
    private bool _animationFinished;
    private int _state;
    private bool _activate;

    private float velNPC = 120f;

    public RunningGenericNPC(tk2dSpriteAnimator animator)
    {
      Animator = animator;
      Animator.gameObject.SetActive(true);
      Animator.Play();
      NPCState = State.Running;
      PositionX = Animator.transform.position.x;
      PositionY = Animator.transform.position.y;
      FacesRight = false;
    }

    public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
    {
      // Latched: once the player has come within the 400 by 400 range, the NPC keeps running even
      // if the player moves away.
      if (CRPWithMe(player, 400, 400))
        _activate = true;

      // Velocity is assigned only while the NPC is to the right of x 0.
      if(_activate && PositionX > 0)
        VelocityX = -velNPC;
        
      return 0;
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
        case State.Running:
          Animator.Play();
          break;
      }
    }
  }
}
