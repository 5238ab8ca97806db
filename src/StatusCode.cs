public enum StatusCode
{
	Unknown = 0,

	Ok = 200,
	/// <summary>
	/// Created has no literal, so it becomes 201, following Ok.
	/// </summary>
	Created,
	NoContent = 204,

	// Sending signal to client to not download
	NotModified = 304,

	// Forced upgrade
	BadRequest = 400,
	Unauthorised = 401,
	NotFound = 404,
	RequestTimeout = 408,

	Conflict = 409,
	Legal = 451,

	// Maintenance
	Maintenance = 503,
}
