// Stand-in for the HTTP plug-in's server handler base (HTTP.Server.HttpRequestHandler): a handler
// overrides the verbs it answers; the base answers none of them.
namespace HTTP.Server
{
    public abstract class HttpRequestHandler
    {
        public virtual void GET(Request request)
        {
        }
    }
}
