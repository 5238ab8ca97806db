// Stand-in for the HTTP plug-in's response (HTTP.Response). It is also the response that the
// code names BestHTTP.HTTPResponse (Kimura reads StatusCode and DataAsText): one object, the two
// names of its status and body side by side.
namespace HTTP
{
    public class Response
    {
        public Response()
        {
            headers = new Headers();
            Text = string.Empty;
        }

        public int status { get; set; }
        public string message { get; set; }
        public Headers headers { get; private set; }
        public string Text { get; set; }

        public int StatusCode
        {
            get { return status; }
        }

        public string DataAsText
        {
            get { return Text; }
        }
    }
}
