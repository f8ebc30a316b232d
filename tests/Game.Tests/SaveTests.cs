/*
 * Checks the SaveManager round trip inside a freshly loaded game scene. Values set on the live
 * GameData are written to GameData.txt in the persistent-data folder, read back by a new scene,
 * and reset by ResetData. The tests read the file directly and undo its repeating XOR to inspect
 * the JSON. The data assets are cleared before each reload, so the second scene has to build its
 * data from the file.
 */
using System.IO;
using System.Linq;
using Assets.SimpleLocalization.Scripts;
using Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : SceneTest
    {
        static string SavePath => Path.Combine(Application.persistentDataPath, "GameData.txt");

        [Fact]
        public void SaveDataWritesTheXorFileAndANewSceneReadsItBack()
        {
            LoadGame();
            EngineLoop.Run(2);
            var gameData = SaveManager.Instance.GetGameData();
            gameData.money = 1234f;
            gameData.day = 3;
            SaveManager.Instance.SaveData();

            string text = File.ReadAllText(SavePath);
            Assert.DoesNotContain("money", text);
            const string key = "4672037";
            // Each character is XORed with the key character at index i mod 7, cycling through the
            // key. XOR with the same key undoes itself, so this recovers the text that SaveData
            // encoded.
            string json = new string(text.Select((c, i) => (char)(c ^ key[i % key.Length])).ToArray());
            // Spaces are stripped so the check holds whether or not the JSON is indented.
            Assert.Contains("\"money\":1234", json.Replace(" ", ""));

            Example.DataAssets.Clear();
            LoadGame();
            EngineLoop.Run(2);
            // A different GameData object shows that the values below came from the file, not from
            // memory.
            Assert.NotSame(gameData, SaveManager.Instance.GetGameData());
            Assert.Equal(1234f, SaveManager.Instance.GetGameData().money);
            Assert.Equal(3, SaveManager.Instance.GetGameData().day);
        }

        [Fact]
        public void TheSavedLanguageAndVsyncAreAppliedAfterARestart()
        {
            // Set before the load so the first-launch language choice sees Spanish, then restored
            // right after so later code sees English.
            Application.systemLanguage = SystemLanguage.Spanish;
            LoadGame();
            EngineLoop.Run(2);
            Application.systemLanguage = SystemLanguage.English;
            // A first launch on a Spanish system, whose texts the game lacks, starts in English.
            Assert.Equal("English", SaveManager.Instance.GetGameData().language);
            SaveManager.Instance.GetGameData().language = "Turkish";
            SaveManager.Instance.GetGameData().vsync = 0;
            SaveManager.Instance.SaveData();
            // Both are moved away from the saved values, so the asserts after the reload pass only
            // if loading applies the save.
            LocalizationManager.Language = "English";
            QualitySettings.vSyncCount = 1;
            Example.DataAssets.Clear();

            try
            {
                LoadGame();
                EngineLoop.Run(2);
                Assert.Equal("Turkish", LocalizationManager.Language);
                Assert.Equal("İngilizce", "English".Localize());
                Assert.Equal(0, QualitySettings.vSyncCount);
            }
            finally
            {
                // Restored even when an assert fails, because the language setting outlives the
                // scene.
                LocalizationManager.Language = "English";
            }
        }

        [Fact]
        public void ResetDataStartsANewGame()
        {
            LoadGame();
            EngineLoop.Run(1);
            var gameData = SaveManager.Instance.GetGameData();
            gameData.money = 10f;
            gameData.day = 9;
            gameData.cars[1].isPurchased = true;

            SaveManager.Instance.ResetData();

            // ResetData changes the same GameData object in place, so the reference taken before
            // the reset already shows 750 money, day 0 and a single purchased car.
            Assert.Equal(750f, gameData.money);
            Assert.Equal(0, gameData.day);
            Assert.Single(gameData.cars, c => c.isPurchased);
            Assert.True(File.Exists(SavePath));
        }
    }
}
