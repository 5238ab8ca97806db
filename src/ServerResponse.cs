/*
 * Turns the outcome of a web request into a status code, a message and optional JSON data. One
 * constructor builds a timeout result for a URL, and another reads a finished WWW request.
 * SoftError is true when the request reported no error and the body was decoded. On the failure
 * path Data is always null.
 */
using LanbeTia.Unity.Json;
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class ServerResponse
{
    public ServerResponse()
    {
    }

    public ServerResponse(string url)
    {
        this.SoftError = false;
        this.Status = StatusCode.RequestTimeout;
        this.Data = null;
        this.Message = "Timeout on " + url + " Not retrieved";
    }

    public ServerResponse(WWW request)
    {
        var error = request.error;
        this.SoftError = string.IsNullOrEmpty(error);
        if (this.SoftError)
        {
            Debug.Log("Request return with data: " + request.text);
            // The body is expected to be a JSON object with "message", "status" and "data" keys,
            // where "status" is an integer.
            var json = JsonDecoder.Decode(request.text);
            this.Message = json["message"].String;
            this.Status = json["status"].Int.ToEnum<StatusCode>();
            this.Data = json["data"];
        }
        else
        {
            Debug.LogError("Request returned with error: " + error);
            try
            {
                // The error text is read as a three-character code followed by one separator. For
                // example, "404 Not Found" gives the status from "404" and the message "Not
                // Found". A shorter string, or a code that does not parse, falls into the catch
                // block, which keeps the raw error text with Unknown.
                this.Status = error.Substring(0, 3).ToEnum<StatusCode>();
                this.Message = error.Substring(4, error.Length - 4);
            }
            catch
            {
                this.Status = StatusCode.Unknown;
                this.Message = error;
            }
            this.Data = null;
        }
    }

    public bool SoftError
    {
        get;
        protected set;
    }

    public StatusCode Status
    {
        get;
        protected set;
    }

    public string Message
    {
        get;
        protected set;
    }

    public JsonObject Data
    {
        get;
        protected set;
    }
}
