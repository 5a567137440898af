namespace InTouch.Downloader.Handlers;

/// <summary>
/// Holds the download token; a refresh asks the Data Services for a new one.
/// </summary>
public interface ITokenRefresher
{
    string Token { get; }

    string Refresh();
}

public class TokenRefresher : ITokenRefresher
{
    private readonly Func<string> _fetchToken;
    private readonly object _gate = new();
    private string _token;

    public TokenRefresher(Func<string> fetchToken)
    {
        _fetchToken = fetchToken;
    }

    public string Token
    {
        get
        {
            lock (_gate)
            {
                return _token ??= _fetchToken();
            }
        }
    }

    public string Refresh()
    {
        lock (_gate)
        {
            return _token = _fetchToken();
        }
    }
}
