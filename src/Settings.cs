using System.Reflection;

namespace Assets.Scripts
{
  /// <summary>
  /// Everything the game keeps between runs. SaveLoad writes the whole object with XmlSerializer,
  /// so every saved value must stay a public field.
  /// </summary>
  public class Settings
  {
    public bool ACH_1UP;
    public bool ACH_A_HOLE_NEW_WORLD;
    public bool ACH_BLOOD_CORE;
    public bool ACH_DARK_CORE;
    public bool ACH_EXTERMINATE_ANY_STAGE;
    public bool ACH_FAY;
    public bool ACH_FIND_BANANA;
    public bool ACH_FIND_HEART;
    public bool ACH_FIND_LIFES;
    public bool ACH_FINISH_ALL_ACHIEVEMENTS;
    public bool ACH_FINISH_ALL_NPC_ITEMS_GEMS;
    public bool ACH_FINISH_ANY;
    public bool ACH_FINISH_BOSS_RUSH;
    public bool ACH_FINISH_CHALLENGE_MODE;
    public bool ACH_FINISH_EXTERMINATE;
    public bool ACH_FINISH_GAME_PLUS;
    public bool ACH_FINISH_GOOD;
    public bool ACH_FINISH_LESS_THAN_X;
    public bool ACH_FINISH_PACIFIST;
    public bool ACH_FINISH_PRIUS_ENDING;
    public bool ACH_FIRE_ICE_CORE;
    public bool ACH_INFERNO_TOWER;
    public bool ACH_LIGHTNING_CORE;
    public bool ACH_NPC_STAGE1;
    public bool ACH_NPC_STAGE2;
    public bool ACH_NPC_STAGE3;
    public bool ACH_NPC_STAGE4;
    public bool ACH_NPC_STAGE5;
    public bool ACH_PEACE_ANY_STAGE;
    public bool ACH_PERFECT_BADUK;
    public bool ACH_PERFECT_CLOUD;
    public bool ACH_PERFECT_DHRAZA;
    public bool ACH_PERFECT_DRAGON;
    public bool ACH_PERFECT_MONK;
    public bool ACH_PERFECT_PRIUS;
    public bool ACH_PERFECT_PRIUS2;
    public bool ACH_PERFECT_SUPER_BADUK;
    public bool ACH_PRIUS_DEAD;

    public int musicType;
    public int invertYAxis;
    public bool fairyCheatCodeActive;

    /// <summary>
    /// Sends every earned achievement to Steam, named as its field, then stores them there.
    /// </summary>
    public void SaveSettingsAndAchievementsIntoSteam(SteamStatsAndAchievements steam)
    {
      // The field names are the Steam achievement ids, so a new ACH_ field needs no code here.
      foreach (FieldInfo field in GetType().GetFields())
      {
        if (field.FieldType == typeof(bool) && field.Name.StartsWith("ACH_") && (bool)field.GetValue(this))
          steam.UnlockAchievement(field.Name);
      }
      steam.StoreStats();
    }
  }
}
