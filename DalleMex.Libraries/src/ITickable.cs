/// <summary>
/// Advanced once per pass of ModelsContainer.Tick.
/// </summary>
public interface ITickable
{
    void Tick();
}
