/// <summary>
/// Start and dispose calls of the Play Games model, and its sign-in result event.
/// </summary>
public interface IGooglePlayGamesModel
{
    void Start();
    void Dispose();
}

public class GoogleLoginProcessedEvent
{
    public bool Success;
}
