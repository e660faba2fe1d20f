/*
 * Abstracts the login platform: its type, guest and connection flags, and login or registration
 * calls.
 */
using meldenex.data;

namespace meldenex.control.platforms {
    public interface IPlatform {
        PlatformType type { get; }
        bool isGuest { get; set; }
        bool isConnected { get; set; }
        void Login ();
        void ShowRegister ();
    }
}
