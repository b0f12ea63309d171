using System.Collections.Generic;
using DalleMex.Presentation;
using UnityEngine.UI;

namespace DalleMex.Test
{
    /// <summary>
    /// Runs its actions in order, each after its delay; the test completes after the last one.
    /// </summary>
    public class TestBotTest
    {
        protected readonly List<Action> _actions = new List<Action>();

        private TestBot _testBot;
        private int _actionIndex;

        public void Init(TestBot testBot)
        {
            _testBot = testBot;
            _actionIndex = -1;
        }

        public void Execute()
        {
            ExecuteNextAction();
        }

        public void ExecuteNextAction()
        {
            _actionIndex++;
            if (_actionIndex >= _actions.Count)
            {
                _testBot.OnTestCompleted(this);
                return;
            }
            Action action = _actions[_actionIndex];
            DelayedCall.To(() => action.Execute(this), action.Delay);
        }

        /// <summary>
        /// Finds the button among the visual elements of the parent scene and clicks it; a missing
        /// button fails the test.
        /// </summary>
        public void ClickButton(ButtonClick buttonClick)
        {
            VisualElement element = VisualElement.Get(buttonClick.Parent, buttonClick.ButtonName);
            Button button = element == null ? null : element.GetComponent<Button>();
            if (button == null)
            {
                _testBot.OnTestFailed(this, "Button " + buttonClick.ButtonName + " not found in " + buttonClick.Parent);
                return;
            }
            button.onClick.Invoke();
            ExecuteNextAction();
        }
    }

    public class TestStartProfileSelect : TestBotTest
    {
        public TestStartProfileSelect()
        {
            _actions.Add(new ButtonClick { Delay = 1f, Parent = "StartScene", ButtonName = "ProfileButton" });
        }
    }

    public class TestCity : TestBotTest
    {
        public TestCity()
        {
            _actions.Add(new DelayAction { Delay = 1f });
            _actions.Add(new ButtonClick { Delay = 0.5f, Parent = "CityScene", ButtonName = "CityButton" });
        }
    }
}
