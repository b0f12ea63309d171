/*
 * Types for timing loading: an action, its steps, and one record per step that holds its order,
 * its start, step and total times, and whether it is final, stopped or tracked.
 */
namespace DalleMex.CatsApplication
{
    public enum LoadAction
    {
        Splash
    }

    public enum LoadStep
    {
        ShowSplash,
        ShowPreloader
    }

    public struct TimeRecord
    {
        public LoadAction Action;
        public LoadStep Step;
        public int Order;
        public bool IsFinal;
        public float StartTime;
        public float StepTime;
        public float TotalTime;
        public bool Stopped;
        public bool Tracked;
    }
}
