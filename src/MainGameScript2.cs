using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Bosses;
using Assets.Scripts.NPC;
using UnityEngine;

namespace Assets.Scripts
{
  /// <summary>
  /// The main game script: Start creates the player, the fairy, the NPCs, the enemies and the bosses
  /// from the scene, and Update runs one frame of all of them and the hits between them.
  /// </summary>
  public class MainGameScript2 : MonoBehaviour
  {
    public const float POS_LOWER_WORLD = 0f;
    public const float VIEW_WIDTH = 480f;
    public const float VIEW_HEIGHT = 270f;
    public const int BLOOD_DEMON_LIFES = 20;
    public const int EVIL_CLOUD_LIFES = 20;
    public const int DRAGON_HEAD_LIFES = 8;
    public const string DRAGON_TEMPLATE = "Dragon";
    public const string ENEMY_PREFIX = "Enemy";
    public const string RUNNING_NPC_PREFIX = "RunningNPC";

    public static bool[] NPCObtained = new bool[13];
    public static bool newGamePlusActive;
    public static bool _activateSuperBaduk;
    public static bool bossRushActive;
    public static bool fairyStopDashing;
    public static bool fairyDoesDamage;
    public static int _score;
    public static int _lastScore;
    public static float actualCameraX;
    public static float actualCameraY;
    public static float initCameraX;
    public static bool item1;
    public static bool item2;
    public static bool item3;
    public static bool item4;
    public static Dictionary<int, DoorTuple> doorsDictionary = new Dictionary<int, DoorTuple>();
    public static tk2dTileMap tileMap;

    private static readonly System.Random _random = new System.Random();
    private static float _shakeTime;
    private static float _shakeAmount;

    // Set in the scene, as the engine's inspector would.
    public tk2dSpriteAnimator playerTemplate;
    public int lifes = Player.MAX_LIFES;
    public int superLifes = 3;
    public int haveWeapon;
    public tk2dTileMap sceneTileMap;
    public List<DoorTuple> doors = new List<DoorTuple>();
    public float xLeftBossWall;
    public float xRightBossWall;
    public float yMidBoss;

    private readonly List<Shot> _shots = new List<Shot>();
    private readonly List<NPC.NPC> _npcs = new List<NPC.NPC>();
    private readonly List<Enemy> _enemies = new List<Enemy>();
    private readonly List<Boss> _bosses = new List<Boss>();
    private Player _player;
    private Fairy _fairy;
    private bool _gameOver;

    public class DoorTuple
    {
      public Vector2 Door1 { get; set; }
      public Vector2 Door2 { get; set; }
    }

    public Player Player
    {
      get { return _player; }
    }

    public Fairy Fairy
    {
      get { return _fairy; }
    }

    public List<Shot> Shots
    {
      get { return _shots; }
    }

    public List<NPC.NPC> NPCs
    {
      get { return _npcs; }
    }

    public List<Enemy> Enemies
    {
      get { return _enemies; }
    }

    public List<Boss> Bosses
    {
      get { return _bosses; }
    }

    public bool GameOver
    {
      get { return _gameOver; }
    }

    public static void ActivateScreenShake(float time, float amount)
    {
      _shakeTime = time;
      _shakeAmount = amount;
    }

    public static void WriteMetrics(string line)
    {
      Directory.CreateDirectory(Application.persistentDataPath);
      File.AppendAllText(Path.Combine(Application.persistentDataPath, "metrics.txt"), line + Environment.NewLine);
    }

    /// <summary>Writes tile (-1 empties it) into w × h tiles of the layer, from the tile under (x, y) up and right.</summary>
    public static void SetTileRange(float x, float y, int w, int h, string layer, int tile)
    {
      int tileX;
      int tileY;
      tileMap.GetTileAtPosition(new Vector3(x, y, 0), out tileX, out tileY);
      int layerIndex = tileMap.GetLayerIndex(layer);
      for (int i = 0; i < w; i++)
        for (int j = 0; j < h; j++)
          tileMap.SetTile(tileX + i, tileY + j, layerIndex, tile);
    }

    public void Start()
    {
      SaveLoad.LoadSettings();
      tileMap = sceneTileMap;
      doorsDictionary = new Dictionary<int, DoorTuple>();
      for (int i = 0; i < doors.Count; i++)
        doorsDictionary[i] = doors[i];

      _player = new Player(playerTemplate, superLifes, lifes);
      _player.HaveWeapon = haveWeapon;
      _player.Start(playerTemplate.transform.position.x, playerTemplate.transform.position.y);
      actualCameraX = initCameraX = _player.PositionX;
      actualCameraY = _player.PositionY;

      if (GameObject.Find("Fäy") != null)
        _fairy = new Fairy(_player.PositionX - 30, _player.PositionY);

      CreateNPCs();
      CreateBosses();
    }

    private void CreateNPCs()
    {
      foreach (var animator in FindObjectsOfType<tk2dSpriteAnimator>())
      {
        if (animator.name.StartsWith(ENEMY_PREFIX))
          _enemies.Add(new Enemy(animator));
        else if (animator.name.StartsWith(RUNNING_NPC_PREFIX))
          _npcs.Add(new RunningGenericNPC(animator));
      }

      var constructors = new Dictionary<string, Func<NPC.NPC>>
      {
        { "IndyDog", () => new IndyDog(false) },
        { "MayorJorge", () => new MayorJorge(false) },
        { "SocksieCat", () => new Socksie() },
        { "JoanAndTony", () => new JoanAndTony { EnemyList = _enemies } },
        { "Kawet", () => new Kawet() },
        { "MiguelKnight", () => new MiguelKnight { EnemyList = _enemies } },
        { "AmorHealer", () => new AmorHealer() },
        { "KylemBackGround", () => new Kylem() },
        { "Ninja", () => new Selaik() },
        { "TannElf", () => new TannElf() },
        { "Alchemist", () => new Prometheus() },
        { "BrinAmazon", () => new BrinAmazon { EnemyList = _enemies } },
        { "Angel", () => new Angel() }
      };
      foreach (var constructor in constructors)
      {
        if (GameObject.Find(constructor.Key) != null)
          _npcs.Add(constructor.Value());
      }
    }

    private void CreateBosses()
    {
      var demoness = GameObject.Find("Demoness");
      if (demoness != null)
        _bosses.Add(new BloodDemon(demoness.transform.position.x, demoness.transform.position.y, BLOOD_DEMON_LIFES));

      var cloud = GameObject.Find("EvilCloud");
      if (cloud != null)
        _bosses.Add(new EvilCloud(cloud.transform.position.x, cloud.transform.position.y, EVIL_CLOUD_LIFES));

      // The four heads grow from one neck at the template's place; each head's number sets its side.
      var dragon = GameObject.Find(DRAGON_TEMPLATE);
      if (dragon != null)
      {
        for (int head = 1; head <= 4; head++)
        {
          var dragonHead = new DragonHead(dragon.transform.position.x, dragon.transform.position.y, DRAGON_HEAD_LIFES, head, DRAGON_TEMPLATE);
          // The boss's own heads, unlike a lone enemy head, attack from afar and roll the super power.
          dragonHead.ImAnEnemy = false;
          dragonHead.SetOrigX(dragonHead.PositionX, head);
          dragonHead.SetOrigY(dragonHead.PositionY, head);
          _bosses.Add(dragonHead);
        }
        dragon.SetActive(false);
      }
    }

    public void Update()
    {
      float deltaTime = Time.deltaTime;

      UpdateCamera(deltaTime);

      if (!_gameOver)
      {
        Collisions.CheckSurface(_player);
        _player.UpdatePlayer(deltaTime, _shots, _fairy);
      }

      if (_fairy != null)
        _fairy.UpdateFairy(deltaTime, _player, _bosses.FirstOrDefault());

      foreach (var shot in _shots)
        shot.Move(deltaTime);

      // NPC.Update does not advance StateTime, which most NPCs wait on; BeginUpdate does.
      foreach (var npc in _npcs)
      {
        npc.BeginUpdate(deltaTime);
        LogCode(npc, npc.Update(deltaTime, _player, _shots));
      }

      UpdateBosses(deltaTime);
      CheckHits();
      RemoveWhatIsDone();
      ManagePlayerDeath();
    }

    private void UpdateCamera(float deltaTime)
    {
      actualCameraX = _player.PositionX;
      actualCameraY = _player.PositionY;
      if (_shakeTime > 0)
      {
        _shakeTime -= deltaTime;
        actualCameraX += (float)(_random.NextDouble() * 2 - 1) * _shakeAmount;
        actualCameraY += (float)(_random.NextDouble() * 2 - 1) * _shakeAmount;
      }
    }

    private void UpdateBosses(float deltaTime)
    {
      foreach (var boss in _bosses)
      {
        // A boss whose death has ended waits for RemoveWhatIsDone; its flow would start the
        // last dying clip again.
        if (boss.State == Boss.States.Nothing) continue;

        boss.BeginUpdate(deltaTime);
        boss.UpdateInvincibility();
        LogCode(boss, boss.FlowBoss(deltaTime, _player, xLeftBossWall, xRightBossWall, yMidBoss));

        // The demon flies through walls (its dash crosses the arena's sides); only its landing
        // on the floor at the end of a dive is reported.
        var bloodDemon = boss as BloodDemon;
        if (bloodDemon != null && boss.State == Boss.States.AttackDiveDescending && Collisions.MeetsFloor(deltaTime, boss))
          bloodDemon.CollidedWithFloor = true;

        boss.PositionX += boss.VelocityX * deltaTime;
        boss.PositionY += boss.VelocityY * deltaTime;
        boss.Animator.transform.position = new Vector3(boss.PositionX, boss.PositionY, boss.Animator.transform.position.z);
        boss.RenderBoss(deltaTime, _player);
      }

      // The heads wait in place until every living head is ready for the super power. A head
      // that is ready calls the others to it at their next choice; else they come only when each
      // rolls the super power itself.
      var heads = _bosses.OfType<DragonHead>().Where(h => !h.Dying).ToList();
      if (heads.Count > 0 && heads.All(h => h.ReadyForSuperPower))
      {
        foreach (var head in heads)
          head.AllReady = true;
      }
      else if (heads.Any(h => h.ReadyForSuperPower))
      {
        foreach (var head in heads.Where(h => !h.ReadyForSuperPower))
          head.NextSuperPower = true;
      }
    }

    private void CheckHits()
    {
      foreach (var enemy in _enemies.Where(e => !e.Dying))
      {
        var shot = _shots.FirstOrDefault(s => !s.Collided && s.GetRect().Overlaps(enemy.GetRect()));
        if (shot == null) continue;
        enemy.Die(true, true);
        shot.Collided = true;
      }

      foreach (var boss in _bosses)
      {
        foreach (var shot in _shots)
          boss.CollisionVsBossesByType(shot);

        var dashShot = _player.PlayerShot;
        if (_player.Dashing && dashShot != null)
        {
          boss.CollisionVsBossesByType(dashShot);
          if (dashShot.Collided)
          {
            dashShot.Collided = false;
            _player.Rebound();
          }
        }

        if (_fairy != null && _fairy.Dashing && _fairy.FairyShot != null)
          boss.CollisionVsBossesByType(_fairy.FairyShot);

        if (boss.Dying || _player.Dead) continue;
        var cloud = boss as EvilCloud;
        if (cloud != null)
        {
          Rect second;
          cloud.CollisionBoxesOfEvilCloud(_player, out second);
        }
        else if (_player.GetRectForGettingHit().Overlaps(boss.GetRect()))
        {
          _player.BeingHit(1, false);
        }
      }
    }

    private void RemoveWhatIsDone()
    {
      float left = actualCameraX - VIEW_WIDTH / 2;
      float bottom = actualCameraY - VIEW_HEIGHT / 2;
      foreach (var shot in _shots.Where(s => s.Collided || s.Finished || s.PositionX < left || s.PositionX > left + VIEW_WIDTH
        || s.PositionY < bottom || s.PositionY > bottom + VIEW_HEIGHT).ToList())
      {
        shot.Destroy();
        _shots.Remove(shot);
      }

      foreach (var npc in _npcs.Where(n => n.ToBeDeleted).ToList())
      {
        Destroy(npc.Animator.gameObject);
        _npcs.Remove(npc);
      }

      foreach (var enemy in _enemies.Where(e => e.ToBeDeleted).ToList())
      {
        Destroy(enemy.Animator.gameObject);
        _enemies.Remove(enemy);
      }

      foreach (var boss in _bosses.Where(b => b.State == Boss.States.Nothing).ToList())
      {
        if (boss is BloodDemon) (boss as BloodDemon).DeleteEffect();
        if (boss is DragonHead) (boss as DragonHead).DeleteVertebraeAndEffect();
        Destroy(boss.Animator.gameObject);
        _bosses.Remove(boss);
        Debug.Log(string.Format("{0} defeated", boss.BossType));
      }

      if (_fairy != null && _fairy.ToBeDeleted)
      {
        Destroy(_fairy.Animator.gameObject);
        _fairy = null;
      }
    }

    /// <summary>
    /// Once the dying clip has ended, a super life wakes the player where it fell, through the
    /// fairy when there is one; without one left the game is over.
    /// </summary>
    private void ManagePlayerDeath()
    {
      if (_gameOver || !_player.ToBeDeleted) return;

      // The revive waits for the fairy's dash to end: a fairy that turns to the revive mid-dash
      // never leaves its dash, and its shot goes on hitting bosses.
      if (_fairy != null && _fairy.Dashing) return;

      if (_player.SuperLifeCounter.LostLife() <= 0)
      {
        _gameOver = true;
        Debug.Log("Game over");
        return;
      }

      _player.ToBeDeleted = false;
      _player.RepeatAnimations = true;
      _player.PlayerState = Player.PlayerStates.Waking;
      if (_fairy != null)
      {
        _player.WaitForReviving = true;
        _fairy.RevivingPlayer = true;
      }
      else
      {
        _player.LifeCounter.CurrentLifes = _player.LifeCounter.MaxLifes;
      }
    }

    // Drops and boss shots have no class here: they are logged, and nothing is spawned.
    private static void LogCode(Character who, int code)
    {
      if (code != 0)
        Debug.Log(string.Format("{0} code {1} at ({2:0}, {3:0})", who.GetType().Name, code, who.PositionX, who.PositionY));
    }
  }
}
