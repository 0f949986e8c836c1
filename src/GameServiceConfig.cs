/// <summary>
/// Holds the game-service host and connection settings. The port constructor turns SSL on only for
/// port 443, and the other constructor leaves the port null.
/// </summary>
[System.Serializable]
public struct GameServiceConfig
{
    public bool useSSL;
    public int? port;
    public string host;

    public GameServiceConfig(string host, int port)
    {
        this.host = host;
        this.port = port;
        this.useSSL = port == 443;
    }

    public GameServiceConfig(string host, bool useSSL)
    {
        this.host = host;
        this.useSSL = useSSL;
        this.port = null;
    }
}
