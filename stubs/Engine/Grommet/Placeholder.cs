// Stand-in for the Grommet library: the game only names the namespace in a using, and C# needs one type in it.
namespace Grommet
{
    // Placeholder so that the namespace exists; nothing uses it.
    internal static class Placeholder
    {
    }
}
