/*
 * Defines the steps a TestBotTest runs: a button click, which the test handles, and a delay step
 * that moves straight on to the next action.
 */
namespace DalleMex.Test
{
    public class Action
    {
        public float Delay;
        
        /// <summary>
        /// The base Execute does nothing, so each subclass decides how the test advances.
        /// </summary>
        public virtual void Execute(TestBotTest testBotTest)
        {
            
        }
    }
    
    public class ButtonClick : Action
    {
        public string Parent;
        public string ButtonName;
        
        public override void Execute(TestBotTest testBotTest)
        {
            base.Execute(testBotTest);
            testBotTest.ClickButton(this);
        }
    }
    
    public class DelayAction : Action
    {
        public override void Execute(TestBotTest testBotTest)
        {
            base.Execute(testBotTest);
            testBotTest.ExecuteNextAction();
        }
    }
}
