using DalleMex.Common;

namespace DalleMex.CatsApplication
{
    /// <summary>
    /// The game's application: it holds the main and game contexts.
    /// </summary>
    public class CatsApplication : CommonApplication
    {
    }
}
