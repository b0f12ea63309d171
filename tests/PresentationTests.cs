/*
 * Tests UI and presentation components in-process inside a CatsApplication game context and a
 * valid active scene. Add creates objects and tracks only root ones, so Dispose destroys them
 * together with their children. Dispose also restores Time.timeScale, which the bot test raises.
 * Tests that need their own scene create it, make it active, then restore the previous scene and
 * unload theirs. Where components set themselves up on their first frame, Run.Frames is stepped
 * before checking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalleMex.CatsApplication;
using DalleMex.Game;
using DalleMex.Multiplayer;
using DalleMex.Presentation;
using DalleMex.Test;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace DalleMex.Tests
{
    public class PresentationTests : IDisposable
    {
        /// <summary>
        /// Used for its EventAggregator, through which visual elements announce themselves.
        /// </summary>
        private readonly GameContext _context;
        private readonly List<GameObject> _objects = new List<GameObject>();

        public PresentationTests()
        {
            _context = new CatsApplication.CatsApplication().AddContext<GameContext>();
            // A scene is created only when none is valid, so later instances reuse it.
            if (!SceneManager.GetActiveScene().IsValid())
            {
                SceneManager.CreateScene("TestScene");
            }
        }

        public void Dispose()
        {
            _objects.ForEach(UnityEngine.Object.Destroy);
            Time.timeScale = 1f;
        }

        /// <summary>
        /// A parented object is not tracked, since destroying its root destroys it too.
        /// </summary>
        private T Add<T>(string name, Transform parent = null) where T : Component
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent);
            if (parent == null)
            {
                _objects.Add(gameObject);
            }
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Records parent calls in order so forwarding to every tab can be checked.
        /// </summary>
        public class RecordingTab : TabBehaviour
        {
            public readonly List<string> Calls = new List<string>();
            public override void OnActivateParent() { Calls.Add("activate"); }
            public override void OnDeactivateParentCompleted() { Calls.Add("deactivated"); }
        }

        [Fact]
        public void TabsSelectOneButtonShowOneTabAndForwardParentCalls()
        {
            var tabs = Add<TabsElement>("Tabs");
            tabs.Buttons = new TabButtonElement[] { Add<ExtendedTabButtonElement>("B0"), Add<ExtendedTabButtonElement>("B1") };
            ((ExtendedTabButtonElement)tabs.Buttons[1]).Index = 1;
            tabs.Tabs = new TabBehaviour[] { Add<RecordingTab>("T0"), Add<RecordingTab>("T1"), Add<RecordingTab>("T2") };

            // Clicking button 1 selects only that button and shows only tab 1.
            tabs.OnTabClicked((ExtendedTabButtonElement)tabs.Buttons[1]);
            Assert.Equal(new[] { false, true }, tabs.Buttons.Select(b => b.Selected));
            Assert.Equal(new[] { false, true, false }, tabs.Tabs.Select(t => t.gameObject.activeSelf));

            // There is no button for index 2, so button 1 stays selected while tab 2 alone is
            // shown.
            tabs.OnTabClicked(2);
            Assert.True(tabs.Buttons[1].Selected);
            Assert.Equal(new[] { false, false, true }, tabs.Tabs.Select(t => t.gameObject.activeSelf));

            // Parent calls reach all three tabs, including inactive ones.
            tabs.OnActivateParent();
            tabs.OnDeactivateParentCompleted();
            Assert.All(tabs.Tabs, t => Assert.Equal(new[] { "activate", "deactivated" }, ((RecordingTab)t).Calls));
        }

        [Fact]
        public void VisualElementsRegisterBySceneAndNameUntilDestroyed()
        {
            Scene previous = SceneManager.GetActiveScene();
            SceneManager.SetActiveScene(SceneManager.CreateScene("ElementsScene"));
            var created = new List<string>();
            _context.EventAggregator.Register<VisualElementCreatedEvent>(e => created.Add(e.Scene + "/" + e.Name));
            var first = Add<VisualElement>("Play");
            // Two objects with the same name in the same scene.
            var duplicate = Add<VisualElement>("Play");
            var writer = new CapturingWriter();
            // One second of frames lets both elements register.
            Run.Frames(() => false, 1);
            Log.Logger.RemoveWriter(writer);

            // The registry keeps the first element; the duplicate only triggers a warning line
            // starting with the level letter W.
            Assert.Same(first, VisualElement.Get("ElementsScene", "Play"));
            Assert.Contains(writer.Lines, l => l.StartsWith("W Duplicate VisualElement detected: Play"));
            // The created event still fires for both.
            Assert.Equal(new[] { "ElementsScene/Play", "ElementsScene/Play" }, created);
            UnityEngine.Object.Destroy(first.gameObject);
            // Once the first is destroyed, the entry is gone and the duplicate is not registered
            // in its place.
            Assert.Null(VisualElement.Get("ElementsScene", "Play"));
            SceneManager.SetActiveScene(previous);
            SceneManager.UnloadSceneAsync("ElementsScene");
        }

        [Fact]
        public void WeaponStatsFillOneSlotPerDefinedStat()
        {
            var stats = Add<WeaponStatsBehaviour>("Stats");
            stats.Stats = new WeaponStatBehaviour[3];
            for (int i = 0; i < 3; i++)
            {
                stats.Stats[i] = Add<WeaponStatBehaviour>("Stat" + i, stats.transform);
                stats.Stats[i].NameText = Add<TextMeshProUGUI>("Name", stats.Stats[i].transform);
                stats.Stats[i].ValueText = Add<TextMeshProUGUI>("Value", stats.Stats[i].transform);
            }

            // The second stat has no definition and is skipped, so defined stats fill slots in
            // order and the third slot is hidden.
            stats.Draw(new List<StatData>
            {
                new StatData { Definition = new StatDefData { name = "crit", percentage_by_default = true }, Value = 0.25f },
                new StatData { Value = 9 },
                new StatData { Definition = new StatDefData { name = "speed" }, Value = 5, IsPercentage = true }
            });

            Assert.Equal(new[] { true, true, false }, stats.Stats.Select(s => s.gameObject.activeSelf));
            // crit is a percentage by default, so 0.25 shows as "25%".
            Assert.Equal("crit 25%", stats.Stats[0].NameText.text + " " + stats.Stats[0].ValueText.text);
            // speed is marked as a percentage, so 5 shows as "+5%".
            Assert.Equal("speed +5%", stats.Stats[1].NameText.text + " " + stats.Stats[1].ValueText.text);
        }

        [Fact]
        public void GuildListFillsOneRowPerObtainedGuild()
        {
            var cell = Add<TextMeshProUGUI>("Cell");
            // The cell is its own name text, so each row's text is the guild label.
            cell.gameObject.AddComponent<RecommendedGuildBehaviour>().NameText = cell;
            var scroll = Add<LoopScrollRect>("Guilds");
            scroll.cellPrefab = cell.gameObject;
            scroll.gameObject.AddComponent<LoopScrollModel>();
            var guilds = scroll.gameObject.AddComponent<RecommendedGuildsBehaviour>();
            guilds.LoopScroll = scroll;
            Run.Frames(() => false, 1);
            // No rows are created before guilds are obtained.
            Assert.Equal(0, scroll.transform.childCount);

            guilds.OnGuildsObtained(new List<GuildBackendData> { new GuildBackendData { id = "1", name = "Paws", members = 12 }, new GuildBackendData { id = "2", name = "Claws", members = 3 } });

            Assert.Equal(2, scroll.transform.childCount);
            // Each row reads as name followed by member count in parentheses, in the order given.
            Assert.Equal("Paws (12)", scroll.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Claws (3)", scroll.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void EffectTestPlaysEachAnimationOnEveryUnit()
        {
            var container = new GameObject("Units");
            _objects.Add(container);
            for (int i = 0; i < 2; i++)
            {
                var unit = Add<UnitView>("Unit" + i, container.transform);
                unit.gameObject.AddComponent<UnitAnimator>();
                unit.gameObject.AddComponent<Animator>();
            }
            var effects = Add<EffectTestBehaviour>("Effects");
            effects.UnitsContainer = container;
            // One second of frames lets the effect behaviour find the units in its container.
            Run.Frames(() => false, 1);

            effects.OnWalkClicked();
            effects.OnGotHitClicked();
            effects.OnBasicClicked();
            effects.OnSpecialClicked();
            Animator[] animators = container.GetComponentsInChildren<Animator>();
            // Each click sets its bool parameter on every animator under the container.
            Assert.All(animators, a => Assert.True(a.GetBool("Walking") && a.GetBool("GotHit") && a.GetBool("BasicAttack") && a.GetBool("SpecialAttack")));
            effects.OnIdleClicked();
            // Idle clears Walking.
            Assert.All(animators, a => Assert.False(a.GetBool("Walking")));
        }

        [Fact]
        public void BotRunsItsTestsAtTripleSpeedAndReportsTheEnd()
        {
            Scene previous = SceneManager.GetActiveScene();
            // The scene name matters, since the bot looks up elements by scene and name.
            SceneManager.SetActiveScene(SceneManager.CreateScene("CityScene"));
            var button = Add<Button>("CityButton");
            // Registers the button as a visual element named "CityButton" once a frame has run.
            button.gameObject.AddComponent<VisualElement>();
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);
            Run.Frames(() => false, 1);
            var writer = new CapturingWriter();

            new TestBot();
            // The bot sets triple speed as soon as it is constructed; Dispose restores it.
            Assert.Equal(3f, Time.timeScale);
            // Frames are stepped until the bot logs its end line or 10 seconds pass.
            bool finished = Run.Frames(() => writer.Lines.Any(l => l.Contains("All Tests Finished")));
            Log.Logger.RemoveWriter(writer);
            SceneManager.SetActiveScene(previous);
            SceneManager.UnloadSceneAsync("CityScene");

            Assert.True(finished);
            // The bot clicked the registered button exactly once.
            Assert.Equal(1, clicks);
            Assert.Contains(writer.Lines, l => l.StartsWith("W Test completed: DalleMex.Test.TestCity"));
        }
    }
}
