/*
 * Declares no members. The delete request carries its only input in the URL path and sends no
 * body.
 */
namespace CyviZa.OAuth2.Delete_Connection
{
    public class RequestDeleteConnection
    {
    }
}
