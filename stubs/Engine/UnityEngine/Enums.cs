// Stand-in for the Unity engine's platform enum (UnityEngine.RuntimePlatform): the values the game names, and
// the Linux editor that the headless host reports.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxEditor = 16,
    }
}
