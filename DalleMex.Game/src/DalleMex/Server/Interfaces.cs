using DalleMex.Game;

namespace DalleMex.Server
{
    public interface IServerInput
    {
    }

    /// <summary>
    /// Computes fights for one input; Update advances it until IsFinished.
    /// </summary>
    public interface IServerFightCalculator
    {
        bool IsFinished { get; }
        void SetGameContext(IGameContext gameContext);
        void SetLogger(ServerLogger logger);
        void Calculate();
        void Update();
        string GetResult();
    }
}
