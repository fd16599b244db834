// Stand-in for the Steamworks achievements service: keeps in memory what was set and what was
// stored. Steam itself is a service and is not rebuilt.
using System.Collections.Generic;

namespace Steamworks
{
  public static class SteamUserStats
  {
    private static readonly HashSet<string> _set = new HashSet<string>();
    private static readonly HashSet<string> _stored = new HashSet<string>();

    public static bool SetAchievement(string name)
    {
      _set.Add(name);
      return true;
    }

    public static bool StoreStats()
    {
      _stored.UnionWith(_set);
      return true;
    }

    public static bool ClearAchievement(string name)
    {
      _set.Remove(name);
      _stored.Remove(name);
      return true;
    }

    public static bool GetAchievement(string name, out bool achieved)
    {
      achieved = _stored.Contains(name);
      return true;
    }
  }
}
