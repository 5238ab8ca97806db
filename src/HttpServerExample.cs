using System.Collections;

public class AnotherHelloWorldHandler : HTTP.Server.HttpRequestHandler
{
  public override void GET (HTTP.Request request)
  {
    //	In order to get around the auto conversion to XML format we can do this instead:
    HTTP.Response r = request.response;
    Hashtable h = new Hashtable ();
    h["boo"] = "ya!";
    r.Text = HTTP.JsonSerializer.Encode (h);
    // The header is set so clients read the body as JSON.
    r.headers.Set ("Content-Type", "application/json");
  }
}


public class HelloWorldHandler : HTTP.Server.HttpRequestHandler
{
	public override void GET (HTTP.Request request)
	{
		HTTP.Response r = request.response;
		// Status and message are set explicitly to 200 OK.
		r.status = 200;
		r.message = "OK";
		r.Text = "Hello, World!";
	}
}
