// Stand-in for the SimpleJSON library: the game only names the namespace in a using, and C# needs one type in it.
namespace SimpleJSON
{
    // Placeholder so that the namespace exists; nothing uses it.
    internal static class Placeholder
    {
    }
}
