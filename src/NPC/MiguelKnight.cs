/*
 * Drives a knight who waits, then runs left once the player is near, cutting down enemies from a
 * list the caller hands in as he meets them. Each kill stops him for one attack animation,
 * alternating between two attacks. The completion callback attached in RenderNPCByType is what
 * lets the fight states return to running.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets.Scripts.NPC
{
  public class MiguelKnight : NPC
  {
    private bool _animationFinished = false;
    /// <summary>
    /// Enemies the knight checks while running; set from outside through EnemyList.
    /// </summary>
    private List<Enemy> _enemyList = new List<Enemy>();
    /// <summary>
    /// Counts finished attacks; its parity picks Attack A or Attack B for the next kill.
    /// </summary>
    private int _state;

    public MiguelKnight()
    {
      var gameObject = GameObject.Find("MiguelKnight");
      Animator = gameObject.GetComponent<tk2dSpriteAnimator>();
      Animator.gameObject.SetActive(true);
      Animator.Play("Standing");
      NPCState = State.Standing;
      PositionX = Animator.transform.position.x;
      PositionY = Animator.transform.position.y;
    }

    public List<Enemy> EnemyList
    {
      get { return _enemyList; }
      set { _enemyList = value; }
    }

    public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
    {
      switch (NPCState)
      {
        case State.Standing:
          VelocityX = 0;
          // Requires both more than 2 seconds in Standing and the player within the 200 by 100
          // range checked by CRPWithMe.
          if (StateTime > 2f)
            if (CRPWithMe(player, 200, 100))
            {
              NPCState = State.Running;
              StateTime = 0;
              _animationFinished = false;
              MainGameScript2.NPCObtained[5] = true;
            }
          break;

        case State.Running:
          float velNPC = 100f;
          VelocityX = -velNPC;
          // Every enemy in range that is not already dying is killed in the same update, so two
          // enemies close together both die and share one attack animation.
          foreach (var enemy in _enemyList)
            if (CRPWithMe(enemy, 30, 50) && !enemy.Dying)
            {
              if (_state % 2 == 0)
                NPCState = State.FightingA;
              else if (_state % 2 == 1)
                NPCState = State.FightingB;

              enemy.Die();
              StateTime = 0;
              _animationFinished = false;
            }
          // Once x drops below 5600 while running, the sprite's z is set to 10 on every update.
          if (PositionX < 5600)
             Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, 10f);
          
          break;

        case State.FightingA:
          VelocityX = 0;
          if (_animationFinished)
          {
            NPCState = State.Running;
            _animationFinished = false;
            StateTime = 0;
            // Incrementing after each attack flips the parity, so kills go A, B, A and so on.
            _state++;
          }
          break;
        case State.FightingB:
          VelocityX = 0;
          if(_animationFinished)
          {
            NPCState = State.Running;
            _animationFinished = false;
            StateTime = 0;
            _state++;
          }
          break;
        case State.Walking:
          float velNpcWalk = 50f;
          VelocityX = -velNpcWalk;
          // Below x 5000 the walking knight's object is switched off.
          if (PositionX < 5000)
            Animator.gameObject.SetActive(false);
          break;
      }

      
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
      // Reattached on each render, so the end of any clip sets _animationFinished, which FightingA
      // and FightingB wait on.
      Animator.AnimationCompleted = (x, y) => _animationFinished = true;
      switch (NPCState)
      {
        case State.Standing:
          Animator.Play("Standing");
          break;
        case State.Walking:
          Animator.Play("Walking");
          break;
        case State.Running:
          Animator.Play("Running");
          break;
        case State.FightingA:
          Animator.Play("Attack A");
          break;
        case State.FightingB:
          Animator.Play("Attack B");
          break;
      }
    }
  }
}
