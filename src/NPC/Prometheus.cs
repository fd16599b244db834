/*
 * Runs a quest giver's scene as a chain of states: he sits until the player comes close, stands
 * and thanks, speaks while showing four item icons, waits until all four items are held and the
 * player is near, casts a spell, then summons a phoenix effect and removes himself. Most steps
 * advance when the body's clip completes, through _animationFinished, while timed steps use
 * StateTime. A nested StateFenix machine drives the separate effect sprite during the summon and
 * ends SummoningLoop by setting _animationFinished itself. UpdateNPC returns 3 when speaking
 * begins, 2 when the spell ends, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NPC
{
  public class Prometheus : NPC
  {
    private bool _animationFinished = false;
    private bool _animationFinishedOfFenix = false;
    /// <summary>
    /// True from one second into Speaking until the spell starts; while it is true, RenderNPCByType
    /// keeps the effect and item overlays visible.
    /// </summary>
    private bool _showDialog = false;

    private float _initialX;
    private float _initialY;
    /// <summary>
    /// Which wait the Standing state is in: 1 after thanking, 2 after speaking (waiting for the
    /// items), 3 after the spell (waiting to summon).
    /// </summary>
    private int _standingCount;

    /// <summary>
    /// One overlay sprite used twice, first as the dialog panel while speaking and later as the
    /// phoenix during the summon. It and the four item sprites are clones of the body's animator.
    /// </summary>
    private tk2dSpriteAnimator _effect;
    private tk2dSpriteAnimator _item1;
    private tk2dSpriteAnimator _item2;
    private tk2dSpriteAnimator _item3;
    private tk2dSpriteAnimator _item4;
    private StateFenix _stateFenix;

    private readonly System.Random random = new System.Random();

    public Prometheus()
    {
      var gameObject = GameObject.Find("Alchemist");
      Animator = gameObject.GetComponent<tk2dSpriteAnimator>();
      Animator.gameObject.SetActive(true);
      Animator.Play("Sitting");

      // z is forced to 0 before cloning, so the effect clone lands at z 0.1 and the item clones at
      // z 0.
      Animator.transform.position = new Vector3(Animator.transform.position.x, Animator.transform.position.y, 0.0f);

      _effect = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z + 0.1f), Animator.transform.rotation) as tk2dSpriteAnimator;
      _effect.gameObject.SetActive(false);

      _item1 = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z), Animator.transform.rotation) as tk2dSpriteAnimator;
      _item1.gameObject.SetActive(false);

      _item2 = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z), Animator.transform.rotation) as tk2dSpriteAnimator;
      _item2.gameObject.SetActive(false);

      _item3 = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z), Animator.transform.rotation) as tk2dSpriteAnimator;
      _item3.gameObject.SetActive(false);

      _item4 = UnityEngine.Object.Instantiate(Animator, new Vector3(Animator.transform.position.x, Animator.transform.position.y, Animator.transform.position.z), Animator.transform.rotation) as tk2dSpriteAnimator;
      _item4.gameObject.SetActive(false);

      NPCState = State.Sitting;

      PositionX = Animator.transform.position.x;
      PositionY = Animator.transform.position.y;

      _initialX = PositionX;
      _initialY = PositionY;
      // Set once here and replaced only in SummoningEnd, so every body clip before that ends by
      // raising _animationFinished.
      Animator.AnimationCompleted = (x, y) => _animationFinished = true;
    }

    /// <summary>
    /// Called on each render during SummoningLoop: shows the effect, mirrors the body's facing and
    /// plays the clip for the current phoenix phase. Start and End attach the completion hook that
    /// UpdateFenix waits on; Loop and Portal advance by time.
    /// </summary>
    private void AnimateFenix()
    {
      _effect.gameObject.SetActive(true);
      _effect.Sprite.FlipX = Animator.Sprite.FlipX;
      switch (_stateFenix)
      {
        case StateFenix.Start:
          _effect.Play("FenixStart");
          _effect.AnimationCompleted = (x, y) => _animationFinishedOfFenix = true;
          break;
        case StateFenix.Loop:
          _effect.Play("FenixLoop");
          break;
        case StateFenix.End:
          _effect.Play("FenixEnd");
          _effect.AnimationCompleted = (x, y) => _animationFinishedOfFenix = true;
          break;
        case StateFenix.Portal:
          _effect.Play("FenixPortal");
          break;
      }
    }

    public override int UpdateNPC(float deltaTime, Player player, List<Shot> shotList)
    {
      int res = 0;

      switch (NPCState)
      {
        case State.Sitting:
          // Triggers when the player is within 100 units horizontally and 50 vertically; the
          // NPCObtained flag at index 10 is set at the same moment.
          if ((Math.Abs(player.PositionX - PositionX) < 100) && Math.Abs(player.PositionY - PositionY) < 50)
          {
            NPCState = State.StandingUp;
            MainGameScript2.NPCObtained[10] = true 
            ;
          }
          break;
        case State.StandingUp:
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.PickingUpCrane;
          }
          break;
        case State.PickingUpCrane:
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.Thanking;
          }
          break;
        case State.Thanking:
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.Standing;
            _standingCount = 1;
          }
          break;
        case State.Standing:
          if (_standingCount == 1)
          {
            if (StateTime > 2f)
            {
              // Reported to the caller for this single update only, since res starts at 0 and the
              // next update is already in Speaking.
              res = 3;
              NPCState = State.Speaking;
              StateTime = 0;
            }
          }
          else if (_standingCount == 2)
          {
            // All four item flags must be true and the player near, using the same range as the
            // sitting check.
            if (MainGameScript2.item1 && MainGameScript2.item2 && MainGameScript2.item3 && MainGameScript2.item4 && (Math.Abs(player.PositionX - PositionX) < 100) && Math.Abs(player.PositionY - PositionY) < 50)
            {
              NPCState = State.SpellStart;
              _showDialog = false;
            }
          }
          else if (_standingCount == 3)
          {
            if (StateTime > 3f)
              NPCState = State.SummoningStart;
          }
          break;
        case State.Speaking:
          if (StateTime > 1f)
            _showDialog = true;
          if (StateTime > 2f)
          {
            NPCState = State.Standing;
            _standingCount = 2;
            StateTime = 0f;
          }
          break;
        case State.SpellStart:
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.SpellLoop;
            StateTime = 0;
          }
          break;
        case State.SpellLoop:
          if (StateTime > 3f)
          {
            // Clears any completion flag raised during the loop, so SpellEnd waits for its own
            // clip.
            _animationFinished = false;
            NPCState = State.SpellEnd;
          }
          break;
        case State.SpellEnd:
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.Standing;
            _standingCount = 3;
            // Returned once, on the update the spell finishes.
            res = 2;
            StateTime = 0;
          }
          break;
        case State.SummoningStart:
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.SummoningLoop;
          }
          break;
        case State.SummoningLoop:
          // The phoenix phases run inside SummoningLoop. Here _animationFinished is set by
          // UpdateFenix when the portal phase is over, not by the body's clip.
          UpdateFenix();
          if (_animationFinished)
          {
            _animationFinished = false;
            NPCState = State.SummoningEnd;
          }
          break;
      }
      return res;
    }

    /// <summary>
    /// Advances the phoenix phase: Start and End wait for the effect clip to finish, Loop lasts 2.4
    /// seconds and Portal 1 second. StateTime is reset on entering Loop and Portal, so those timers
    /// count from the phase change.
    /// </summary>
    private void UpdateFenix()
    {
      switch (_stateFenix)
      {
        case StateFenix.Start:
          if (_animationFinishedOfFenix)
          {
            _animationFinishedOfFenix = false;
            _stateFenix = StateFenix.Loop;
            StateTime = 0f;
          }
          break;
        case StateFenix.Loop:
          if (StateTime > 2.4f)
          {
            // The hook attached in Start stays on the effect through Loop, so a stale flag is
            // cleared here before End waits on it.
            _animationFinishedOfFenix = false;
            _stateFenix = StateFenix.End;
          }
          break;
        case StateFenix.End:
          if (_animationFinishedOfFenix)
          {
            _animationFinishedOfFenix = false;
            _stateFenix = StateFenix.Portal;
            StateTime = 0;
          }
          break;
        case StateFenix.Portal:
          if (StateTime > 1f)
            _animationFinished = true;
          break;
      }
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
      // When no dialog is shown, every overlay is hidden on each render, except the effect during
      // SummoningLoop, where it shows the phoenix.
      if (!_showDialog)
      {
        if (NPCState != State.SummoningLoop)
          _effect.gameObject.SetActive(false);
        _item1.gameObject.SetActive(false);
        _item2.gameObject.SetActive(false);
        _item3.gameObject.SetActive(false);
        _item4.gameObject.SetActive(false);
      }
      switch (NPCState)
      {
        case State.Sitting:
          Animator.Play("Sitting");
          break;
        case State.StandingUp:
          Animator.Play("StandingUp");
          break;
        case State.PickingUpCrane:
          Animator.Play("PickingUpCrane");
          break;
        case State.Thanking:
          Animator.Play("Thanking");
          break;
        case State.Standing:
          Animator.Play("Standing");
          if (_showDialog)
            ShowDialog();
          break;
        case State.Speaking:
          Animator.Play("Speaking");
          if (_showDialog)
            ShowDialog();
          break;
        case State.SpellStart:
          Animator.Play("SpellStart");
          break;
        case State.SpellLoop:
          Animator.Play("SpellLoop");
          break;
        case State.SpellEnd:
          Animator.Play("SpellEnd");
          break;
        case State.SummoningStart:
          Animator.Play("SummoningStart");
          break;
        case State.SummoningLoop:
          Animator.Play("SummoningLoop");
          AnimateFenix();
          break;
        case State.SummoningEnd:
          Animator.Play("SummoningEnd");
          // Replaces the body's completion hook, so the end of this clip flags the NPC for
          // deletion instead of setting _animationFinished.
          Animator.AnimationCompleted = (x, y) =>
          {
            ToBeDeleted = true;
          };
          break;
      }
    }

    /// <summary>
    /// Shows the dialog panel and the four item icons. The mapping is reversed: item1 drives the
    /// _item4 sprite, item2 drives _item3, and so on. A held item plays its Inactive clip, while a
    /// missing one plays Active.
    /// </summary>
    private void ShowDialog()
    {
      _effect.gameObject.SetActive(true);
      _item1.gameObject.SetActive(true);
      _item2.gameObject.SetActive(true);
      _item3.gameObject.SetActive(true);
      _item4.gameObject.SetActive(true);

      _item1.Sprite.FlipX = false;
      _item2.Sprite.FlipX = false;
      _item3.Sprite.FlipX = false;
      _item4.Sprite.FlipX = false;

      _effect.Play("Dialog");

      if (MainGameScript2.item1)
        _item4.Play("Item4Inactive");
      else
        _item4.Play("Item4Active");

      if (MainGameScript2.item2)
        _item3.Play("Item3Inactive");
      else
        _item3.Play("Item3Active");

      if (MainGameScript2.item3)
        _item2.Play("Item2Inactive");
      else
        _item2.Play("Item2Active");

      if (MainGameScript2.item4)
        _item1.Play("Item1Inactive");
      else
        _item1.Play("Item1Active");
    }
    /// <summary>
    /// Phases of the phoenix effect; Start, the default value, is where the summon begins.
    /// </summary>
    public enum StateFenix
    {
      Start,
      Loop,
      End,
      Portal
    }
  }
}
