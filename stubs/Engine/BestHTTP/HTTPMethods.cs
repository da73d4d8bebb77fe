// Stand-in for BestHTTP's HTTPMethods (namespace BestHTTP): the request methods the game uses.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
    }
}
