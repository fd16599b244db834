/*
 * Saves and loads Settings as XML in the persistent data folder; savedSettings holds the copy the
 * game reads, replaced on every save and load.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Assets.Scripts
{
  public static class SaveLoad
  {
    private const string FILE_NAME = "settings.xml";

    public static Settings savedSettings = new Settings();

    private static string FilePath
    {
      get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
    }

    public static void SaveSettings(Settings settings)
    {
      // This is set before writing, so memory keeps the new values even if the file write throws.
      savedSettings = settings;
      Directory.CreateDirectory(Application.persistentDataPath);
      using (var stream = File.Create(FilePath))
      {
        new XmlSerializer(typeof(Settings)).Serialize(stream, settings);
      }
    }

    public static void LoadSettings()
    {
      // With no file yet, defaults replace whatever was held.
      if (!File.Exists(FilePath))
      {
        savedSettings = new Settings();
        return;
      }
      using (var stream = File.OpenRead(FilePath))
      {
        savedSettings = (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
      }
    }
  }
}
