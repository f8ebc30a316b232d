// The day's end: the daily report on the main canvas, the demo's day count with its end screen, and the junk left in the
// houses for sale.
using System.Collections.Generic;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The days the demo build lets the player play before its end screen.</summary>
        public const int DemoPlayableDays = 3;

        static partial void BuildDay()
        {
            var canvas = Object.FindObjectOfType<MainCanvasManager>(true).transform;

            // The report: its rows under the panel, each at its own rest height (ShowText tells the rows apart by it).
            var report = Make("DailyReport", canvas).AddComponent<DailyReportUiController>();
            var panel = Make("DailyReportPanel", report.transform);
            Text Row(string name, float y)
            {
                var row = Make(name, panel.transform, typeof(RectTransform), typeof(Text));
                row.transform.localPosition = new Vector3(0f, y, 0f);
                return row.GetComponent<Text>();
            }
            report.Set("panel", panel).Set("loadingPanel", Make("LoadingPanel", report.transform))
                .Set("spendingsText", Row("SpendingsText", 90f)).Set("earningsText", Row("EarningsText", 30f))
                .Set("dailyRandomText", Row("DailyRandomText", -30f)).Set("totalText", Row("TotalText", -90f));

            // The demo's end screen and its buttons.
            var demo = AddManager<DemoManager>().Set("playableDayCount", DemoPlayableDays);
            var endScreen = Make("DemoCanvas", canvas);
            demo.Set("canvas", endScreen);
            void EndButton(string name, string method) =>
                Make(name, endScreen.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(demo, method);
            EndButton("MainMenuButton", "MainMenu");
            EndButton("ExitButton", "Exit");
            EndButton("DiscordButton", "Discord");
            EndButton("SteamWishlistButton", "SteamWhislist");

            // Each house for sale holds junk from the catalogue, hidden until the house is bought.
            var junkPrefabs = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder").GetJunkObjects();
            foreach (var sale in Object.FindObjectsOfType<HousePurchasingController>(true))
            {
                var junks = new List<StorableObject>();
                for (int i = 0; i < junkPrefabs.Count; i++)
                {
                    var junk = Object.Instantiate(junkPrefabs[i], sale.transform.parent);
                    junk.name = junkPrefabs[i].name;
                    junk.transform.localPosition = new Vector3(-1.5f + 1.5f * i, 0f, 1f);
                    junk.SetActive(false);
                    junks.Add(junk.GetComponent<StorableObject>());
                }
                sale.Set("houseJunks", junks);
            }
        }
    }
}
