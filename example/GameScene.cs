// The game scene, built in code: each object the scene would hold, with the game's real components and wiring.
using Managers;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildMainMenu()
        {
        }

        static void BuildGame()
        {
            var gameData = DataAssets.Load<GameData>("GameData");
            var managers = Make("Managers");
            managers.AddComponent<SaveManager>().Set("gameData", gameData);
            Placeholders.Fill(managers);
        }
    }
}
