/*
 * Small shared contracts: a per-frame tick, command input and output markers, a command run
 * against a module context, a processor that sends commands, an event marker and an init call.
 */
namespace DalleMex.Common
{
    public interface IUnityUpdateContext
    {
        void TickUpdate();
    }

    public interface ICommandInputData
    {
    }

    public interface ICommandOutputData
    {
    }

    public interface ICommand<T> where T : ModuleContext
    {
        ICommandOutputData Execute(T context, ICommandInputData input);
    }

    public interface INetworkCommandProcessor
    {
        void Process(ICommandInputData inputData, ICommandOutputData outputData, bool sendAsap);
    }

    public interface IEvent
    {
    }

    public interface IInitializable
    {
        void Init();
    }
}
