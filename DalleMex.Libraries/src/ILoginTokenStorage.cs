/// <summary>
/// Keeps the login token: init, read, save and expire it.
/// </summary>
public interface ILoginTokenStorage
{
    void Init();
    string GetLoginToken();
    void SaveLoginToken(string loginToken);
    void ExpireLoginToken();
}
