/*
 * Holds one game's name, numeric ID, game key and secret key, set only by the constructor and
 * read-only from outside.
 */
namespace GameAnalyticsSDK.Setup
{
    public class Game
    {
        public string Name { get; private set; }
        public int ID { get; private set; }
        public string GameKey { get; private set; }
        public string SecretKey { get; private set; }

        public Game(string name, int id, string gameKey, string secretKey)
        {
            Name      = name;
            ID        = id;
            GameKey   = gameKey;
            SecretKey = secretKey;
        }
    }
}
