/*
 * Drives a scripted scene for the mayor and two villager sprites: once the player comes near, the
 * mayor urges, runs left, pauses, then runs left for good, while the two villagers slide left
 * until they leave the area. NPCState picks the broad behaviour, and _state tells the first run
 * from the final one, so the Standing and Running states are each reused twice. The villagers are
 * clones of the mayor's animator and are moved directly on each update, not through the base
 * class's velocity step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
    public class MayorJorge : NPC
    {
      private bool _animationFinished;
      /// <summary>
      /// Sub-phase shared across NPCState values: 0 before the player has come near, 1 during the
      /// urging, first run and pause, and 2 for the final run, which has no exit.
      /// </summary>
      private int _state;
      private tk2dSpriteAnimator _villager1;
      private tk2dSpriteAnimator _villager2;
      /// <summary>
      /// Mayor speed in units per second, applied through VelocityX and deltaTime; the first run
      /// lasts 8 seconds, so it covers about 105 * 8 = 840 units.
      /// </summary>
      private float velJorge = 105f;
      /// <summary>
      /// Villager speeds are divided by 100 and subtracted from x once per update, not scaled by
      /// deltaTime, so 110 moves villager A 1.1 units per call.
      /// </summary>
      private float velVillagerA = 110f;
      private float velVillagerB = 112f;
      /// <summary>
      /// Seconds spent in Urging before the first run starts.
      /// </summary>
      private float timeUrging = 2.5f;

      /// <summary>
      /// When hide is true, the villagers stay inactive and the NPC is flagged for deletion at
      /// once.
      /// </summary>
      public MayorJorge(bool hide)
      {
        var gameObject = GameObject.Find("MayorJorge");
        Animator = gameObject.GetComponent<tk2dSpriteAnimator>();
        Animator.gameObject.SetActive(true);
        Animator.Play("Mayor Standing");
        NPCState = State.Standing;
        PositionX = Animator.transform.position.x;
        PositionY = Animator.transform.position.y;

        // Each villager is a clone of the mayor's animator, placed 200 and 230 units to his right
        // and offset 0.01 in z, then switched to its own running clip.
        _villager1 = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x + 200, Animator.transform.position.y, Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
        _villager1.Play("Villager A Running");
        _villager1.gameObject.SetActive(!hide);
        _villager2 = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x + 230, Animator.transform.position.y, Animator.transform.position.z - 0.01f), Animator.transform.rotation) as tk2dSpriteAnimator;
        _villager2.Play("Villager B Running");
        _villager2.gameObject.SetActive(!hide);

        FacesRight = true;
        ToBeDeleted = hide;
      }

      public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
      {
        switch (NPCState)
        {
          case State.Standing:
            switch (_state)
            {
              case 0:
                VelocityX = 0f;
                if (CRPWithMe(player, 100f, 100f))
                {
                  NPCState = State.Urging;
                  StateTime = 0;
                  _animationFinished = false;
                  _state = 1;
                  // Marks this NPC as met in the shared MainGameScript2.NPCObtained flags, at
                  // index 1.
                  MainGameScript2.NPCObtained[1] = true;
                }
                break;
              // Reached when the 8-second run (Running with _state 1) ends: this waits 10 seconds
              // before running off for good with _state 2.
              case 1:
                VelocityX = 0f;
                if (StateTime > 10f)
                {
                  NPCState = State.Running;
                  StateTime = 0; 
                  _animationFinished = false;
                  _state = 2;
                }
                break;
            }
            break;
          case State.Urging:
            VelocityX = 0f;
            if (StateTime > timeUrging)
            {
              NPCState = State.Running;
              StateTime = 0; 
              _animationFinished = false; 
              _state = 1;
            }
            break;
          case State.Running:
            switch (_state)
            {
              case 1:
                VelocityX = -velJorge;
                if (StateTime > 8f)
                {
                  NPCState = State.Standing;
                  StateTime = 0; 
                  _animationFinished = false; 
                  // Staying at 1 makes the Standing case wait 10 seconds and then start the final
                  // run, instead of waiting for the player again.
                  _state = 1;
                }
                break;
              case 2:
                VelocityX = -velJorge;
                break;
            }
            break;
        }

        // Villagers start moving only after the player has triggered the scene. Both stop together
        // when villager B, which starts further right, passes x = -10; villager A's position is
        // not checked.
        if (_state >= 1)
          if (_villager2.transform.position.x >= -10f)
          {
            _villager1.transform.position = new Vector3(_villager1.transform.position.x - ((velVillagerA/100f)), _villager1.transform.position.y, _villager1.transform.position.z);
            _villager2.transform.position = new Vector3(_villager2.transform.position.x - ((velVillagerB / 100f)), _villager2.transform.position.y, _villager2.transform.position.z);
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

      /// <summary>
      /// Picks the mayor's clip from NPCState on each render; the villagers keep the running clips
      /// set in the constructor.
      /// </summary>
      protected override void RenderNPCByType()
      {
        switch (NPCState)
        {
          case State.Urging:
            Animator.Play("Mayor Urging");
            break;
          case State.Running:
            Animator.Play("Mayor Running");
            break;
          case State.Sleeping:
            Animator.Play("Sleeping");
            break;
          case State.Standing:
            Animator.Play("Mayor Standing");
            break;
        }
      }
    }
}
