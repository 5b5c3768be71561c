/*
 * Declares no members. The list request has no body or query.
 */
namespace CyviZa.OAuth2.Get_Connections
{
    public class RequestGetConnections
    {
    }
}
