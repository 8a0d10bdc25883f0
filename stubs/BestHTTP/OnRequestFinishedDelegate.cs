// Stand-in for BestHTTP's OnRequestFinishedDelegate: called on the main thread when a request ends.
namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
