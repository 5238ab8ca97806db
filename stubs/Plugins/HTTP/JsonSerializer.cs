// Stand-in for the HTTP plug-in's JSON writer (HTTP.JsonSerializer), handing on to System.Text.Json.
namespace HTTP
{
    public static class JsonSerializer
    {
        public static string Encode(object value)
        {
            return System.Text.Json.JsonSerializer.Serialize(value);
        }
    }
}
