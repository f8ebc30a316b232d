// The game scene, built in code: each object the scene would hold, with the game's real components and wiring.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static partial class Scenes
    {
        static void BuildMainMenu()
        {
            BuildMenu();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Placeholders.Fill(root);
        }

        static void BuildGame()
        {
            BuildCore();
            BuildGames();
            BuildStorage();
            BuildPlayer();
            BuildAuctions();
            BuildItems();
            BuildWebShop();
            BuildDay();
            BuildVehicles();
            BuildTown();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Placeholders.Fill(root);
        }

        // The parts of the scene, each in its own file.
        static partial void BuildGames();
        static partial void BuildStorage();
        static partial void BuildPlayer();
        static partial void BuildAuctions();
        static partial void BuildItems();
        static partial void BuildWebShop();
        static partial void BuildDay();
        static partial void BuildVehicles();
        static partial void BuildTown();
        static partial void BuildMenu();
    }
}
