using UnityEngine;

namespace DalleMex.Common
{
    /// <summary>
    /// A behaviour that reaches its module context, which the application injects when it adds
    /// the context.
    /// </summary>
    public class PixelUnityBehavior<T> : MonoBehaviour where T : ModuleContext
    {
        protected static T Context { get; private set; }

        public static void Inject(T context)
        {
            Context = context;
        }
    }
}
