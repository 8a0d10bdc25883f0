// Stand-in for BestHTTP's HTTPResponse: the answer's body as text.
namespace BestHTTP
{
    public class HTTPResponse
    {
        public HTTPResponse(string dataAsText)
        {
            DataAsText = dataAsText;
        }

        public string DataAsText { get; }
    }
}
