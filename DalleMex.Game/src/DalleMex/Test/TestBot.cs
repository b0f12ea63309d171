/*
 * Runs a list of UI tests one after another as soon as it is constructed, with game time sped up
 * threefold. Each test receives the bot through Init and reports back through OnTestCompleted,
 * which schedules the next test after a half-second delay. OnTestFailed only logs, so the bot does
 * not move to the next test after a failure.
 */
using System.Collections.Generic;
using DG.Tweening;
using DalleMex.CatsApplication;
using UnityEngine;

namespace DalleMex.Test
{
    public class TestBot
    {
        private const float TestSpeedCoef = 3f;
        private const float TestDelay = 0.5f;

        private List<TestBotTest> _tests;
        private int _testIndex;
        
        public TestBot()
        {
            // Sets the global time scale to 3, so everything driven by scaled time runs three
            // times faster for the rest of the session.
            Time.timeScale = TestSpeedCoef;
            
            AddTests();
            StartTests();
        }

        private void AddTests()
        {
            _tests = new List<TestBotTest>();
            AddBasicTests();
        }

        private void AddInitTests()
        {
            _tests.Add(new TestStartProfileSelect());
        }

        private void AddBasicTests()
        {
            _tests.Add(new TestCity());
        }

        private void StartTests()
        {
            // Starts at -1 because RunNextTest increments the index before using it, so the first
            // test run is at index 0.
            _testIndex = -1;
            RunNextTest();
        }
        
        private void RunNextTest()
        {
            _testIndex++;

            if (_testIndex >= _tests.Count)
            {
                OnAllTestsFinished();
            }
            else
            {
                var test = _tests[_testIndex];
                test.Init(this);
                test.Execute();
            }
        }

        public void OnTestCompleted(TestBotTest testBotTest)
        {
            Log.Warning("Test completed: " + testBotTest);
            DelayedCall.To(RunNextTest, TestDelay);
        }

        public void OnTestFailed(TestBotTest testBotTest, string reason)
        {
            Log.Error("TestBot Test failed: " + testBotTest + ", reason: " + reason);
        }

        private void OnAllTestsFinished()
        {
            Log.Error("TestBot All Tests Finished :)");
        }
    }
}
