/*
 * Callback shape for an engagement request reply, passing the response text, the status code and
 * an error string.
 */
namespace DeltaDNA
{
    public delegate void EngageResponse (string response, int statusCode, string error);
}
