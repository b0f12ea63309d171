/*
 * Checks the client end to end and in pieces: built players are run and their output is searched
 * for the start-up flow, while other tests wire up profile storage, the local store, load-time
 * tracking and the JSON node types by hand. ClientInProcessTests starts the client inside the test
 * process from a GameObject and reaches into private fields by reflection, to fake pause lengths
 * and to drive a purchase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using DalleMex.CatsApplication;
using DalleMex.Common;
using DalleMex.Libraries.Backend;
using DalleMex.Libraries.Payments;
using UnityEngine;
using Xunit;

namespace DalleMex.Tests
{
    public class ClientTests
    {
        [Fact]
        public void ClientStartRunsTheFlowAndReplacesTheSplashScene()
        {
            // The run waits until the output holds both the splash scene's unload and a GC monitor
            // line.
            string output = Run.Player(Run.Build("client"), null, o => o.Contains("Scene unloaded: SplashScene") && o.Contains("GCMonitor: collections"));
            string[] steps = { "ApplicationFlow: getting service urls", "GOOGLE Authenticate success=True", "ApplicationFlow: logged in as player", "ApplicationFlow: start-up data loaded", "Scene loaded: PreloaderScene", "Scene unloaded: SplashScene" };
            // Each search starts where the previous step was found, so the steps must appear in
            // this order. For example, Scene unloaded: SplashScene printed before Scene loaded:
            // PreloaderScene would fail the last search.
            int at = 0;
            foreach (string step in steps)
            {
                at = output.IndexOf(step, at, StringComparison.Ordinal);
                Assert.True(at >= 0, step + " missing in\n" + output);
            }
            // Outside production the stats log the player once logged in, and the GC monitor runs.
            string player = Regex.Match(output, "logged in as player ([0-9]+)").Groups[1].Value;
            // The player id captured from the flow's login line must reappear in the stats line.
            Assert.Contains("Stats: player " + player, output);
            Assert.Contains("GCMonitor: collections", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void BotBuildReportsATestWhoseButtonIsMissing()
        {
            // The bot build must report the city test as failed because its button is missing from
            // CityScene.
            string output = Run.Player(Run.Build("bot"), null, o => o.Contains("TestBot Test failed"));
            Assert.Contains("TestBot Test failed: DalleMex.Test.TestCity, reason: Button CityButton not found in CityScene", output);
        }

        [Fact]
        public void ProfileLoadsFromDeviceThenFromStartUpDataUntilProgressLoaded()
        {
            // A profile saved on disk is read first: once the device store has loaded it, the
            // profile model starts with that name, and a rename saved back shows up in the file.
            var localStore = new LocalStore(new DotNetJsonParser(), new JsonParserPolymorph());
            localStore.SaveTxt("player_profile.json", "{\"Name\":\"Saved\"}");
            var aggregator = new EventAggregator();
            var store = new ModelsStore();
            var initialDataParser = new InitialDataParser(new JsonParserPolymorph());
            initialDataParser.AddMap(new Dictionary<object, Type> { { PlayerProfileEnvelope.Name, typeof(PlayerProfileEnvelope) } });
            var parser = new AppModelsParser(aggregator, store, initialDataParser, new DotNetJsonParser());
            var profile = new PlayerProfileModel();
            profile.Init(store, new DummySession());
            var deviceStore = new AppModelsDeviceStore(localStore, parser);
            deviceStore.RegisterAppModel(PlayerProfileEnvelope.Name);

            deviceStore.LoadFromLocalStore();
            profile.Start();
            Assert.Equal("Saved", profile.GetName());
            profile.SetName("Renamed");
            deviceStore.SaveToLocalStore();
            Assert.Contains("Renamed", localStore.LoadJson("player_profile.json"));

            // Builds a start-up data body holding one player_profile item with the given name.
            Func<string, string> envelope = name => "{\"Success\":true,\"Data\":[{\"Type\":\"player_profile\",\"data\":{\"Name\":\"" + name + "\"}}]}";
            // Start-up data overwrites the stored profile only until ProgressLoadedEvent is
            // raised. A body parsed after that leaves FromServer in place.
            initialDataParser.ParseData(envelope("FromServer"));
            Assert.Equal("FromServer", ((PlayerProfileSessionData)store.ExportData("player_profile")).Name);
            aggregator.Trigger(new ApplicationFlow.ProgressLoadedEvent());
            initialDataParser.ParseData(envelope("TooLate"));
            Assert.Equal("FromServer", ((PlayerProfileSessionData)store.ExportData("player_profile")).Name);
            // Deleting the file keeps this saved profile from reaching later runs.
            localStore.Delete("player_profile.json");
        }

        [Fact]
        public void LocalStoreKeepsJsonTextBytesAndBinaryAndDummyKeepsNothing()
        {
            var store = new LocalStore(new DotNetJsonParser(), new JsonParserPolymorph());
            store.SaveJson("t_session.json", new Session.SessionData { playerId = 7, loginToken = "x" });
            store.SaveBytes("t_bytes", new byte[] { 1, 2 });
            store.SaveBinary(new List<int> { 3, 4 }, "t_binary");

            Assert.Equal(7, store.LoadJson<Session.SessionData>("t_session.json").playerId);
            Assert.Contains("\"loginToken\":\"x\"", store.LoadJson("t_session.json"));
            Assert.Equal(new byte[] { 1, 2 }, store.LoadBytes("t_bytes"));
            Assert.Equal(new List<int> { 3, 4 }, LocalStore.LoadBinary("t_binary"));
            Assert.True(store.Lookup("t_binary"));
            // Overwriting the binary file with a Version must make LoadBinary throw
            // SerializationException instead of returning the value.
            store.SaveBinary(new Version(1, 2), "t_binary");
            Assert.Throws<SerializationException>(() => LocalStore.LoadBinary("t_binary"));
            foreach (string file in new[] { "t_session.json", "t_bytes", "t_binary" })
            {
                store.Delete(file);
            }
            // After deletion, the typed JSON load and both byte loads give null, while the untyped
            // JSON load gives an empty string.
            Assert.Null(store.LoadJson<Session.SessionData>("t_session.json"));
            Assert.Equal("", store.LoadJson("t_session.json"));
            Assert.Null(store.LoadBytes("t_bytes"));
            Assert.Null(LocalStore.LoadBinary("t_binary"));

            // DummyLocalStore drops writes and answers null even for the untyped JSON load, where
            // the real store gives an empty string.
            var dummy = new DummyLocalStore();
            dummy.SaveJson("t_dummy.json", new Session.SessionData());
            Assert.Null(dummy.LoadJson("t_dummy.json"));
            Assert.Null(dummy.LoadJson<Session.SessionData>("t_dummy.json"));
        }

        [Fact]
        public void StoppedLoadStepsAreTrackedOnceAndTheFinalStepEndsTracking()
        {
            var backend = new FakeBackend();
            var tracking = new TrackingModel(new DummySession(), backend, new DotNetJsonParser());
            var container = new ModelsContainer();
            // LoadTimeTracker is static, so it is reset first to drop steps left by other tests,
            // and reset again at the end.
            LoadTimeTracker.Dispose();
            LoadTimeTracker.StartCounting(LoadAction.Splash, LoadStep.ShowSplash);
            LoadTimeTracker.StopCounting(LoadStep.ShowSplash);
            LoadTimeTracker.StartCounting(LoadAction.Splash, LoadStep.ShowPreloader, true);
            new LoadTimeEventSender(new CapabilitiesModel(tracking), tracking, container);

            // A tick before the container's Init posts nothing. After Init, two ticks post the
            // stopped ShowSplash step exactly once, while the running preloader step is held back.
            // The URL comes from FakeBackend's dwh_events entry, with :event_name: replaced by
            // load_time.
            container.Tick();
            Assert.Empty(backend.Posted);
            container.Init();
            container.Tick();
            container.Tick();
            var first = Assert.Single(backend.Posted);
            Assert.Equal("http://events/load_time", first.Url);
            Assert.Contains("\"StepName\":\"ShowSplash\"", first.DataJson);

            // After the preloader step, which was started with true, is stopped, there are two
            // posts in all, and the second carries IsFinal true. The ShowSplash step run again
            // after Dispose adds no third post.
            LoadTimeTracker.StopCounting(LoadStep.ShowPreloader);
            container.Tick();
            LoadTimeTracker.Dispose();
            LoadTimeTracker.StartCounting(LoadAction.Splash, LoadStep.ShowSplash);
            LoadTimeTracker.StopCounting(LoadStep.ShowSplash);
            container.Tick();
            Assert.Equal(2, backend.Posted.Count);
            Assert.Contains("\"IsFinal\":true", backend.Posted[1].DataJson);
            LoadTimeTracker.Dispose();
        }

        [Fact]
        public void JsonNodesKeepValuesAndChildren()
        {
            var node = new JSONObject();
            node.Add("name", "first");
            node.Add("name", "second");
            node.Add("flag", true);
            var child = new JSONArray();
            child.Add("ignored", "a");
            child.Add("ignored", new JSONNode());
            node.Add("list", new JSONNode());
            node.Add("list", child);

            // GetField reads a missing name as an empty string and a bool field as null. The later
            // string under name did not replace "first", while the later node under list did
            // replace the earlier one.
            Assert.Equal("first", node.GetField("name"));
            Assert.Equal("", node.GetField("missing"));
            Assert.Null(node.GetField("flag"));
            Assert.Same(child, node.GetNode("list"));
            // The array ignores the names given to Add: GetStringArray lists only its string item,
            // and GetArray returns one of its two items.
            Assert.Equal(new[] { "a" }, child.GetStringArray());
            Assert.Single(child.GetArray());
            // A second bool under an existing name throws, unlike the repeated string and the
            // repeated node above.
            Assert.Throws<ArgumentException>(() => node.Add("flag", false));
        }
    }

    /// <summary>
    /// The client started in this process, as the Player starts it.
    /// </summary>
    public class ClientInProcessTests : IDisposable
    {
        private readonly ApplicationContextComponent _component;

        public ClientInProcessTests()
        {
            // Pointing UNITY_DATA_PATH at the built client folder lets the in-process client read
            // the same data as the built player.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Run.Build("client"));
            UnityEngine.SceneManagement.SceneManager.CreateScene("SplashScene");
            new GameObject("ApplicationContextComponent").AddComponent<ApplicationContextComponent>();
            _component = GameObject.Find("ApplicationContextComponent").GetComponent<ApplicationContextComponent>();
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_component.gameObject);
            UnityEngine.Object.Destroy(GameObject.Find("Root"));
        }

        /// <summary>
        /// Reads a non-public instance field declared on the object's runtime type. A wrong name
        /// makes GetField return null, so the call throws NullReferenceException. SetField works
        /// the same way.
        /// </summary>
        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// The field is read afresh on every use, so a restart shows up as a different MainContext
        /// object.
        /// </summary>
        private MainContext Main
        {
            get { return (MainContext)Field(_component, "_mainContext"); }
        }

        /// <summary>
        /// Pauses, moves the pause (and the no-restart request) back in time, resumes; true when
        /// the application restarted.
        /// </summary>
        private bool PauseAndResume(double minutesPaused, double secondsSinceNoRestart = -1)
        {
            // A negative secondsSinceNoRestart, the default, skips the no-restart request. The
            // request's time is shifted back first. The pause time is shifted between the two
            // broadcasts, so the resume sees a pause of minutesPaused.
            MainContext before = Main;
            if (secondsSinceNoRestart >= 0)
            {
                before.EventAggregator.Trigger(new ApplicationPauseModel.NoRestartRequestedEvent());
                object model = Field(before, "_applicationPauseModel");
                SetField(model, "_noRestartRequestedTime", DateTime.UtcNow.AddSeconds(-secondsSinceNoRestart));
            }
            EngineLoop.Broadcast("OnApplicationPause", true);
            object pauseModel = Field(before, "_applicationPauseModel");
            SetField(pauseModel, "_pauseTime", DateTime.UtcNow.AddMinutes(-minutesPaused));
            EngineLoop.Broadcast("OnApplicationPause", false);
            return !ReferenceEquals(before, Main);
        }

        [Fact]
        public void LongPauseRestartsUnlessNoRestartWasRequestedJustBefore()
        {
            // A 2-minute pause keeps the same context and a 4-minute pause restarts it. A
            // no-restart request 1 s before the pause prevents the restart, while one made 6 s
            // before no longer does.
            Assert.False(PauseAndResume(2));
            Assert.False(PauseAndResume(4, 1));
            Assert.True(PauseAndResume(4, 6));
            Assert.True(PauseAndResume(4));
        }

        [Fact]
        public void PurchaseFailsUnpaidAndAVerifiedPurchaseIsReported()
        {
            // Waits until the login has set a player id before touching payments.
            Assert.True(Run.Frames(() => Main.Session.playerId != 0));
            Run.Frames(() => false, 1);
            var events = new List<string>();
            EventAggregator aggregator = Main.EventAggregator;
            aggregator.Register<PurchaseStartedEvent>(e => events.Add("started"));
            aggregator.Register<ApplicationPauseModel.NoRestartRequestedEvent>(e => events.Add("no restart"));
            aggregator.Register<PurchaseFailedEvent>(e => events.Add("failed"));
            aggregator.Register<PurchaseVerifiedEvent>(e => events.Add("verified"));

            Main.PaymentsModel.SetProducts(new List<ProductDefinition> { new ProductDefinition { Id = "cat_pack" } });
            // Buying an unpaid product raises started, then the no-restart request, then failed.
            // Verifying it as paid afterwards raises verified, and the product stays known.
            Main.PaymentsModel.PurchaseProduct("cat_pack", "ref");
            ((Payments)Field(Main.PaymentsModel, "_payments")).VerifyPaidPurchase("cat_pack", "4.99", "EUR");

            Assert.Equal(new[] { "started", "no restart", "failed", "verified" }, events);
            Assert.Equal("cat_pack", Main.PaymentsModel.GetProductInfo("cat_pack").Id);
        }
    }
}
