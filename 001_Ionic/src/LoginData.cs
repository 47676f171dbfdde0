/// <summary>
/// Wraps a single LoginType value for a login.
/// </summary>
public struct LoginData {
    public LoginType loginType;
}
