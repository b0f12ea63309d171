using System;
using DalleMex.Common;

namespace DalleMex.CatsApplication
{
    /// <summary>
    /// A model of a context, which is injected once for every model of that context.
    /// </summary>
    public abstract class PixelModel<T> : IInitializable, IDisposable
    {
        protected static T Context { get; private set; }

        public static void Inject(T context)
        {
            Context = context;
        }

        public virtual void Init()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
