/*
 * Passes achievement unlocks and stat saves straight to Steamworks' SteamUserStats calls.
 */
using Steamworks;

namespace Assets.Scripts
{
  public class SteamStatsAndAchievements
  {
    public void UnlockAchievement(string name)
    {
      SteamUserStats.SetAchievement(name);
    }

    public void StoreStats()
    {
      SteamUserStats.StoreStats();
    }
  }
}
