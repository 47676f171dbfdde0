using PlayFab.Json;

namespace PlayFab
{
    /// <summary>
    /// Callback type taking the error value passed to it.
    /// </summary>
    public delegate void ErrorCallback(PlayFabError error);

    /// <summary>
    /// This interface is used to swap out the underlying http api for each platform
    /// The runtime should supply a singleton object that will be used by all internal code
    /// </summary>
    public interface IPlayFabTransportPlugin : ITransportPlugin, IPlayFabPlugin
    {
        /// <summary>
        /// Implementers must keep both keys readable and writable, since each has a getter and
        /// setter.
        /// </summary>
        string AuthKey { get; set; }
        string EntityToken { get; set; }
    }
}
