// Stand-in for Steamworks.NET (Steam client API): Steam is not running here, so SteamManager is never initialized and no callback (overlay, microtransaction authorisation) is ever dispatched.
namespace Steamworks
{
    public static class SteamManager
    {
        public static bool Initialized { get { return false; } }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id) { m_SteamID = id; }
    }

    public enum ENotificationPosition
    {
        k_EPositionTopLeft
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }

    public struct MicroTxnAuthorizationResponse_t
    {
        public uint m_unAppID;
        public ulong m_ulOrderID;
        public byte m_bAuthorized;
    }

    public static class SteamUser
    {
        // No Steam user is logged in.
        public static CSteamID GetSteamID() { return new CSteamID(0); }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage() { return "english"; }
    }

    public static class SteamUtils
    {
        public static void SetOverlayNotificationPosition(ENotificationPosition position) { }
    }

    // Holds the handler for a Steam callback of type T; without a running Steam client it is never called.
    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate m_Func;

        private Callback(DispatchDelegate func) { m_Func = func; }

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
    }
}
