/*
 * Checks the player in a loaded game scene by pressing simulated keys and mouse axes, stepping the
 * engine loop by frames or seconds, and then reading transforms, camera lenses, UI panels and save
 * data. Each test first calls Spawn, which loads the game and hands back the PlayerController
 * singleton. Tap, AtDesk and AssertWDoesNotMove wrap input sequences that several tests repeat.
 * Private manager fields are read by their string names through Scenes.Field. Many tests end by
 * asserting that EngineLoop.Exceptions is empty, so an error thrown inside a frame still fails the
 * test.
 */
using System;
using System.Linq;
using Cinemachine;
using Example;
using Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : SceneTest
    {
        /// <summary>
        /// Runs one frame after loading so that start-up code has run before
        /// PlayerController.instance is read.
        /// </summary>
        static PlayerController Spawn()
        {
            LoadGame();
            EngineLoop.Run(1);
            return PlayerController.instance;
        }

        /// <summary>Holding W for half a second leaves the player where it is.</summary>
        static void AssertWDoesNotMove(Component player)
        {
            var before = player.transform.position;
            Input.Press(KeyCode.W);
            EngineLoop.RunSeconds(0.5f);
            Input.Release(KeyCode.W);
            // Uses AssertNear's 0.001-unit tolerance, so tiny float drift still passes but any
            // real step fails.
            AssertNear(before, player.transform.position);
        }

        /// <summary>
        /// Holds the key for exactly one frame and then runs one more frame after release, so a
        /// single press is seen and has settled before the test's next step.
        /// </summary>
        static void Tap(KeyCode key)
        {
            Input.Press(key);
            EngineLoop.Run(1);
            Input.Release(key);
            EngineLoop.Run(1);
        }

        /// <summary>
        /// Tests compare this virtual camera's position with Camera.main to confirm that the main
        /// camera follows the player's view.
        /// </summary>
        static CinemachineVirtualCamera PlayerCamera(PlayerController player) => player.GetComponentInChildren<CinemachineVirtualCamera>();
        static Transform Desk => Find<ComputerController>().transform;
        /// <summary>
        /// The field is looked up by its string name, so renaming hudPanel in MainCanvasManager is
        /// not caught by the compiler.
        /// </summary>
        static GameObject Hud => Scenes.Field<GameObject>(MainCanvasManager.Instance, "hudPanel");
        static GameObject KeyInfo => Scenes.Field<GameObject>(MainCanvasManager.Instance, "keyInfoPanel");

        /// <summary>
        /// The extra frame lets proximity logic notice the teleport; FAwayFromTheDeskDoesNothing
        /// relies on it when it expects the key info panel to be visible straight afterwards.
        /// </summary>
        static void AtDesk(PlayerController player)
        {
            player.SetPosition(Desk.position);
            EngineLoop.Run(1);
        }

        static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");

        [Fact]
        public void WalkKeysMoveTheBodyAndTheMouseTurnsTheView()
        {
            var player = Spawn();
            var start = player.transform.position;

            // W and then D are each held for 0.5 s, followed by 0.5 s idle; both x and z must grow
            // by more than 3 units while y stays equal to 3 decimals.
            Input.Press(KeyCode.W);
            EngineLoop.RunSeconds(0.5f);
            Input.Release(KeyCode.W);
            Input.Press(KeyCode.D);
            EngineLoop.RunSeconds(0.5f);
            Input.Release(KeyCode.D);
            EngineLoop.RunSeconds(0.5f);
            var moved = player.transform.position - start;
            Assert.True(moved.z > 3f && moved.x > 3f, moved.ToString());
            Assert.Equal(start.y, player.transform.position.y, 3);

            // One frame of Mouse X 30 must give a yaw of 30. Mouse Y 10 must give a pitch of 350
            // on the first child, which is -10 as eulerAngles reports it in the 0 to 360 range.
            Input.SetAxis("Mouse X", 30f);
            Input.SetAxis("Mouse Y", 10f);
            EngineLoop.Run(1);
            Input.SetAxis("Mouse X", 0f);
            Input.SetAxis("Mouse Y", 0f);
            EngineLoop.Run(1);
            Assert.Equal(30f, player.transform.eulerAngles.y, 2);
            Assert.Equal(350f, player.transform.GetChild(0).localEulerAngles.x, 2);
            // Checked after the second frame, once the axes are back at zero.
            AssertNear(PlayerCamera(player).transform.position, Camera.main.transform.position);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SpaceJumpsAndLandsAndShiftSprintsWithAWiderViewAndABobbingHead()
        {
            var player = Spawn();
            float floor = player.transform.position.y;
            // Tap uses two frames and Run(4) adds four more, so the body must rise over 0.5 units
            // within six frames and be back on the floor a second later.
            Tap(KeyCode.Space);
            EngineLoop.Run(4);
            Assert.True(player.transform.position.y > floor + 0.5f);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(floor, player.transform.position.y, 3);

            // Each speed sample covers 0.25 s and starts only after 0.5 s of holding the keys. For
            // example, a walk of 1 unit against a sprint of 1.7 units gives the expected ratio of
            // 1.7.
            Input.Press(KeyCode.W);
            EngineLoop.RunSeconds(0.5f);
            float z = player.transform.position.z;
            EngineLoop.RunSeconds(0.25f);
            float walked = player.transform.position.z - z;
            Input.Press(KeyCode.LeftShift);
            EngineLoop.RunSeconds(0.5f);
            z = player.transform.position.z;
            EngineLoop.RunSeconds(0.25f);
            float sprinted = player.transform.position.z - z;
            Assert.Equal(1.7f, sprinted / walked, 2);
            // Sprinting must widen both the virtual lens and the main camera to 70.
            Assert.Equal(70f, PlayerCamera(player).m_Lens.FieldOfView, 2);
            Assert.Equal(70f, Camera.main.fieldOfView, 2);
            // A nonzero local y on the bobbing holder shows the head bob is offsetting the view.
            Assert.NotEqual(0f, Scenes.Field<Transform>(player.GetComponent<HeadBobController>(), "cameraHolder").localPosition.y);

            Input.Release(KeyCode.LeftShift);
            EngineLoop.RunSeconds(0.5f);
            // After releasing shift for half a second the lens is back at 65.
            Assert.Equal(65f, PlayerCamera(player).m_Lens.FieldOfView, 2);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// With D held the sprint engages and the view reaches 70. With S held it does not, so the
        /// view stays at 65.
        /// </summary>
        [Theory]
        [InlineData(KeyCode.D, 70f)]
        [InlineData(KeyCode.S, 65f)]
        public void SprintStartsOnlyMovingForwardOrRight(KeyCode key, float fov)
        {
            var player = Spawn();
            Input.Press(key);
            EngineLoop.Run(2);
            Input.Press(KeyCode.LeftShift);
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(fov, PlayerCamera(player).m_Lens.FieldOfView, 2);
        }

        [Fact]
        public void FAtTheDeskOpensTheComputerAndEscapeGivesTheBodyBack()
        {
            var player = Spawn();
            // Because useComputer is reached through the type, it is static; the finally block
            // unsubscribes so this counter cannot catch uses from later tests.
            int uses = 0;
            Action used = () => uses++;
            EventManager.useComputer += used;
            try
            {
                Input.Press(KeyCode.W);
                // Walks forward for at most 5 s until the player is within 1.7 units of the desk
                // in z.
                Assert.True(EngineLoop.RunUntil(() => player.transform.position.z > Desk.position.z - 1.7f, 5f));
                Input.Release(KeyCode.W);
                EngineLoop.RunSeconds(0.5f);
                Assert.True(KeyInfo.activeSelf);
                // The prompt text must read "Use" when the player is in range.
                Assert.Equal("Use", Scenes.Field<UnityEngine.UI.Text>(MainCanvasManager.Instance, "infoText").text);

                // After F, the main camera must sit at the desk pivot, the computer canvas is
                // shown, the HUD is hidden and the cursor is unlocked. The event must fire once
                // and the tutorial index must read 1.
                Tap(KeyCode.F);
                var pivot = Find<ComputerController>().cameraPivot;
                AssertNear(pivot.position, Camera.main.transform.position);
                Assert.True(Scenes.ComputerCanvas.activeSelf);
                Assert.False(Hud.activeSelf);
                Assert.Equal(CursorLockMode.None, Cursor.lockState);
                Assert.Equal(1, uses);
                Assert.Equal(1, SaveManager.Instance.GetGameData().tutorialIndex);

                // Recorded before the W check so that the later walk back with S can be measured
                // from the desk.
                var atDesk = player.transform.position;
                AssertWDoesNotMove(player);

                // Escape must restore the HUD, the player's first child and the player camera.
                Tap(KeyCode.Escape);
                Assert.False(Scenes.ComputerCanvas.activeSelf);
                Assert.True(Hud.activeSelf);
                Assert.True(player.transform.GetChild(0).gameObject.activeSelf);
                AssertNear(PlayerCamera(player).transform.position, Camera.main.transform.position);
                Input.Press(KeyCode.S);
                EngineLoop.RunSeconds(0.5f);
                Assert.True(player.transform.position.z < atDesk.z - 2f);
                Assert.Empty(EngineLoop.Exceptions);
            }
            finally
            {
                EventManager.useComputer -= used;
            }
        }

        [Fact]
        public void FAwayFromTheDeskDoesNothing()
        {
            var player = Spawn();
            // F pressed at the spawn point, away from the desk, must not open the computer.
            Tap(KeyCode.F);
            Assert.False(Scenes.ComputerCanvas.activeSelf);

            AtDesk(player);
            Assert.True(KeyInfo.activeSelf);
            // Moving 5 units back in z from the desk must hide the key info panel again, and F
            // must then do nothing there.
            player.SetPosition(Desk.position - new Vector3(0f, 0f, 5f));
            EngineLoop.Run(1);
            Assert.False(KeyInfo.activeSelf);
            Tap(KeyCode.F);
            Assert.False(Scenes.ComputerCanvas.activeSelf);
            Assert.True(player.transform.GetChild(0).gameObject.activeSelf);
        }

        /// <summary>
        /// Step 14 unplayed moves on to 15, step 5 stays at 5, and step 0 with the tutorial already
        /// played stays at 0.
        /// </summary>
        [Theory]
        [InlineData(14, false, 15)]
        [InlineData(5, false, 5)]
        [InlineData(0, true, 0)]
        public void OpeningTheComputerAdvancesOnlyTheTutorialStepsWaitingForIt(int step, bool played, int expected)
        {
            var player = Spawn();
            var gameData = SaveManager.Instance.GetGameData();
            // Writes to the GameData that SaveManager returns, before the player reaches the desk.
            gameData.tutorialIndex = step;
            gameData.tutorialPlayed = played;
            AtDesk(player);
            Tap(KeyCode.F);
            Assert.True(Scenes.ComputerCanvas.activeSelf);
            Assert.Equal(expected, gameData.tutorialIndex);
        }

        [Fact]
        public void TheTabletSlidesInAndHoldsThePlayerAndEscapePutsItAway()
        {
            var player = Spawn();
            var tablet = player.GetComponent<Tablet>();
            var tab = Scenes.Field<Transform>(tablet, "tab");
            Assert.False(tab.gameObject.activeSelf);

            Tap(KeyCode.Tab);
            EngineLoop.RunSeconds(1f);
            // After a second of sliding, the tablet must sit at its held local position, the map
            // flag is set and the HUD is hidden.
            Assert.True(tab.GetComponentInChildren<Canvas>().isActiveAndEnabled);
            AssertNear(new Vector3(0f, -0.012f, 0.2575f), tab.localPosition);
            Assert.False(Hud.activeSelf);
            Assert.True(Scenes.ComputerCanvas.activeSelf);
            Assert.True(player.mapIsActive);
            var held = player.transform.position;
            AssertWDoesNotMove(player);

            Tap(KeyCode.Escape);
            // The tab is still visible right after Escape while it slides away, and is hidden one
            // second later.
            Assert.True(tab.gameObject.activeSelf);
            EngineLoop.RunSeconds(1f);
            Assert.False(tab.gameObject.activeSelf);
            Assert.True(Hud.activeSelf);
            Assert.False(Scenes.ComputerCanvas.activeSelf);
            Assert.False(player.mapIsActive);
            Input.Press(KeyCode.W);
            EngineLoop.RunSeconds(0.5f);
            Assert.True(player.transform.position.z > held.z + 2f);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheTabletAndTheComputerKeepEachOtherShut()
        {
            var player = Spawn();
            AtDesk(player);
            // While the computer is open, Tab must not open the map.
            Tap(KeyCode.F);
            Tap(KeyCode.Tab);
            Assert.False(player.mapIsActive);
            Tap(KeyCode.Escape);
            Assert.True(Hud.activeSelf);

            Tap(KeyCode.Tab);
            // While the map is open, F must leave the player's first child active, meaning the
            // computer did not take over.
            Tap(KeyCode.F);
            Assert.True(player.transform.GetChild(0).gameObject.activeSelf);
            Tap(KeyCode.Escape);
            Assert.False(player.mapIsActive);
            Assert.False(Scenes.ComputerCanvas.activeSelf);
            Assert.True(player.transform.GetChild(0).gameObject.activeSelf);
        }

        [Fact]
        public void EquipWithTheMapOpenLeavesTheTabletClosedAndGrabbingFree()
        {
            var player = Spawn();
            var tablet = player.GetComponent<Tablet>();
            var pickup = player.GetComponent<ItemPickupController>();
            // Sets the map flag directly, without the Tab key, to test Equip's own check.
            player.MapIsActive(true);
            tablet.Equip();
            EngineLoop.Run(1);
            Assert.False(Scenes.Field<Transform>(tablet, "tab").gameObject.activeSelf);
            // With the map open, Equip must neither show the tab nor set toolEquiped. Once the map
            // is closed, the same call does both.
            Assert.False(Scenes.Field<bool>(pickup, "toolEquiped"));

            player.MapIsActive(false);
            tablet.Equip();
            EngineLoop.Run(1);
            Assert.True(Scenes.Field<Transform>(tablet, "tab").gameObject.activeSelf);
            Assert.True(Scenes.Field<bool>(pickup, "toolEquiped"));
        }

        [Fact]
        public void WhilePausedKeysDoNothing()
        {
            var player = Spawn();
            AtDesk(player);
            var at = player.transform.position;
            // Escape outside the computer pauses the game, and the pause is checked through
            // Time.timeScale being 0.
            Tap(KeyCode.Escape);
            Assert.Equal(0f, Time.timeScale);
            Input.Press(KeyCode.W);
            Input.SetAxis("Mouse X", 30f);
            Tap(KeyCode.F);
            Tap(KeyCode.Tab);
            // Thirty frames with W held and the mouse at 30 must not move or turn the player, and
            // F and Tab must not open anything.
            EngineLoop.Run(30);
            AssertNear(at, player.transform.position);
            Assert.Equal(0f, player.transform.eulerAngles.y, 2);
            Assert.False(Scenes.ComputerCanvas.activeSelf);
            Assert.False(player.mapIsActive);
        }

        [Fact]
        public void ResetCamKeepsThePitchLevelAfterwards()
        {
            var player = Spawn();
            Input.SetAxis("Mouse Y", 20f);
            EngineLoop.Run(1);
            Input.SetAxis("Mouse Y", 0f);
            // Mouse Y is zeroed before the reset so that no leftover input tilts the view
            // afterwards.
            player.ResetCam();
            EngineLoop.Run(2);
            Assert.Equal(0f, player.transform.GetChild(0).localEulerAngles.x, 2);
        }

        [Fact]
        public void ThePlayerWakesAtTheCurrentBed()
        {
            // The bed id is written to the loaded GameData asset before spawning, so the player
            // must appear at Bed2's spawn point.
            DataAssets.Load<GameData>("GameData").currentBedId = 2;
            var player = Spawn();
            var bed = UnityEngine.Object.FindObjectsOfType<Bed>().Single(b => b.name == "Bed2");
            AssertNear(bed.PlayerSpawnPoint.position, player.transform.position);
        }
    }
}
