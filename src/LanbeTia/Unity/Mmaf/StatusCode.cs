/*
 * Status codes that carry the numbers of HTTP status codes, so a numeric response code casts
 * straight to a member; Unknown is 0.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum StatusCode
    {
        Unknown = 0,
        Ok = 200,
        Created = 201,
        Accepted = 202,
        NoContent = 204,
        PartialContent = 206,
        NotModified = 304,
        BadRequest = 400,
        Unauthorised = 401,
        Maintenance = 403,
        NotFound = 404,
        RequestTimeout = 408,
        Conflict = 409,
        Legal = 451,
    }
}
