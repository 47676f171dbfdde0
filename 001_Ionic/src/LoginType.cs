/// <summary>
/// Login methods Facebook or email, with Facebook as the zero default.
/// </summary>
public enum LoginType {
    Facebook,
    Email
}
