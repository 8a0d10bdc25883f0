// Stand-in for BestHTTP's HTTPMethods: the request verbs src uses.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
    }
}
