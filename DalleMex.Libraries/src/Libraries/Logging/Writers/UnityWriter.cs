/*
 * Routes each level to the matching UnityEngine.Debug call and sets all three flags, so its
 * LogLevel reads DEBUG | WARNING | ERROR.
 */
namespace DalleMex.Libraries.Logging.Writers
{
    /// <summary>
    /// Writes every level to the Unity console.
    /// </summary>
    public class UnityWriter : Writer
    {
        public UnityWriter() : base(LogLevel.DEBUG | LogLevel.WARNING | LogLevel.ERROR)
        {
        }

        public override void Debug<S>(S message)
        {
            UnityEngine.Debug.Log(message);
        }

        public override void Warning<S>(S message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public override void Error<S>(S message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
