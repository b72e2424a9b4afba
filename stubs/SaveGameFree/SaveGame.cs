// Stand-in for Bayat Games' Save Game Free (BayatGames.SaveGameFree): reads a value saved under a name
// as JSON from the game's data folder, else gives the default. Not the real product.
using System.IO;
using System.Text.Json;

namespace BayatGames.SaveGameFree
{
    public static class SaveGame
    {
        public static T Load<T>(string identifier, T defaultValue)
        {
            string path = Path.Combine(UnityEngine.Application.persistentDataPath, identifier);
            if (!File.Exists(path)) return defaultValue;
            try { return JsonSerializer.Deserialize<T>(File.ReadAllText(path)); }
            catch (JsonException) { return defaultValue; }
        }
    }
}
