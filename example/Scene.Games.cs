// The computer's games page: the panel that opens blackjack and the candy slot, and the two games.
using System;
using System.Collections.Generic;
using Computer.Games.BlackJack;
using Computer.Games.CandyGame;
using Computer.Games.ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        const int CandyColumns = 6, CandiesPerColumn = 5;

        /// <summary>
        /// Builds the games page under ComputerCanvas, so it must run after BuildCore has set that
        /// canvas; BuildGame calls BuildCore first.
        /// </summary>
        static partial void BuildGames()
        {
            var games = Make("GamesPanel", ComputerCanvas.transform).AddComponent<GamesPanelController>();
            var loading = Make("LoadingPanel", games.transform);
            // The loading panel starts hidden, like both game panels built below.
            loading.SetActive(false);
            var blackJack = BuildBlackJack(games.transform);
            var candy = BuildCandyGame(games.transform);
            // The controller gets the two game panels and the loading panel through its serialized
            // fields.
            games.Set("blackJackPanel", blackJack).Set("candyGamePanel", candy).Set("loadingPanel", loading);

            GameButton("BlackJackButton", games.transform).onClick.AddPersistentListener(games, "OpenBlackJack");
            GameButton("CandyGameButton", games.transform).onClick.AddPersistentListener(games, "OpenCandyGame");
            GameButton("CloseButton", games.transform).onClick.AddPersistentListener(games, "CloseGamesPanel");
            // The computer's games button shows the whole page by calling SetActive(true) on its
            // object, with the argument stored in the persistent listener.
            GameButton("GamesButton", ComputerCanvas.transform).onClick.AddPersistentListener(games.gameObject, "SetActive", true);
            // Each back button lives inside its game's panel, so it is only visible while that
            // panel is active.
            GameButton("BackButton", blackJack.transform).onClick.AddPersistentListener(games, "BackBlackJackButton");
            GameButton("BackButton", candy.transform).onClick.AddPersistentListener(games, "BackCandyButton");
        }

        static GameObject BuildBlackJack(Transform parent)
        {
            var panel = Make("BlackJackPanel", parent);
            panel.SetActive(false);
            var controller = panel.AddComponent<BlackJackController>();

            // The card prefab: an active template kept under an inactive holder, so its copies come out active.
            var prefabs = Make("BlackJackPrefabs");
            prefabs.SetActive(false);
            // The deck's cardPrefab field takes the template's Image component, not its
            // GameObject.
            var card = Make("Card", prefabs.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            var deck = Make("Deck", panel.transform, typeof(RectTransform), typeof(Image)).AddComponent<Deck>()
                .Set("cardPrefab", card).Set("cardHolder", DataAssets.Load<CardHolder>("CardHolder"));

            var player = Make("Player", panel.transform).AddComponent<BlackJackPlayer>();
            // The four action buttons each get a Text child named Label.
            player.Set("hitButton", GameButton("HitButton", player.transform, typeof(Text)))
                .Set("standButton", GameButton("StandButton", player.transform, typeof(Text)))
                .Set("doubleButton", GameButton("DoubleButton", player.transform, typeof(Text)))
                .Set("splitButton", GameButton("SplitButton", player.transform, typeof(Text)));
            var placed = Make("PlayerChips", player.transform, typeof(RectTransform), typeof(Image)).AddComponent<PlayerChipController>();
            var placedChips = new List<PlayerChipData>();
            var chips = Make("ChipsPanel", panel.transform).AddComponent<ChipsPanel>();
            var chipButtons = new List<ChipData>();
            // Enum.GetValues returns every ChipType value, sorted by its underlying number, so
            // both lists hold one entry per chip type, in the same order.
            foreach (ChipType type in Enum.GetValues(typeof(ChipType)))
            {
                // Placed chips get a TextMeshProUGUI label and sit under the player's chip
                // controller; the panel's chips below get no label.
                placedChips.Add(new PlayerChipData().Set("chipButton", GameButton("Placed" + type, placed.transform, typeof(TextMeshProUGUI))).Set("chipType", type));
                chipButtons.Add(new ChipData().Set("chipButton", GameButton("Chip" + type, chips.transform)).Set("chipType", type));
            }
            placed.Set("playerChips", placedChips);
            player.Set("playerChipController", placed);
            chips.Set("chips", chipButtons);

            // The controller gets a list with a single hand position.
            controller.Set("handPositions", new List<Image> { Make("HandPosition", panel.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>() })
                .Set("deck", deck).Set("player", player).Set("chipsPanel", chips);
            return panel;
        }

        static GameObject BuildCandyGame(Transform parent)
        {
            var panel = Make("CandyGamePanel", parent);
            panel.SetActive(false);
            var controller = panel.AddComponent<CandyGameController>();
            var grid = Make("Grid", panel.transform).AddComponent<HorizontalLayoutGroup>();
            var rows = new List<CandyRow>();
            // Makes CandyColumns (6) columns, each holding CandiesPerColumn (5) candies, for 30
            // cells in all.
            for (int x = 0; x < CandyColumns; x++)
            {
                var column = Make("Column" + x, grid.transform).AddComponent<VerticalLayoutGroup>();
                // Columns are spaced 100 units apart, so Column2 sits at x = 200.
                column.transform.localPosition = new Vector3(x * 100, 0, 0);
                var clusters = new List<CandyCluster>();
                for (int y = 0; y < CandiesPerColumn; y++)
                {
                    // Where the layout groups would place the candy.
                    var candy = Make("Candy" + y, column.transform, typeof(RectTransform), typeof(Image));
                    // Candies step 100 units down their column, so Candy3 in Column2 sits at (0,
                    // -300) inside a column at (200, 0).
                    candy.transform.localPosition = new Vector3(0, -y * 100, 0);
                    clusters.Add(new CandyCluster().Set("gameObject", candy));
                }
                // Each CandyRow takes one column's five clusters and that column's
                // VerticalLayoutGroup, so the list of rows follows the columns from left to right.
                rows.Add(new CandyRow().Set("_candyClusters", clusters).Set("verticalLayoutGroup", column));
            }
            controller.Set("_candyRows", rows).Set("horizontalLayoutGroup", grid)
                .Set("candyRatios", DataAssets.Load<CandyRatios>("CandyRatios"))
                .Set("candyDataHolder", DataAssets.Load<CandyDataHolder>("CandyDataHolder"));
            return panel;
        }

        /// <summary>A button with its image, and a label of the given type when the game reads one.</summary>
        static Button GameButton(string name, Transform parent, Type label = null)
        {
            // The button is built on an object that already has a RectTransform and an Image, and
            // it gets a child named Label only when a label type is passed.
            var button = Make(name, parent, typeof(RectTransform), typeof(Image)).AddComponent<Button>();
            if (label != null) Make("Label", button.transform, label);
            return button;
        }
    }
}
