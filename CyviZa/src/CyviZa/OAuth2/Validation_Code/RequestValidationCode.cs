/*
 * Declares no members. The validation request sends the home id in the path and no body.
 */
namespace CyviZa.OAuth2.Validation_Code
{
    public class RequestValidationCode
    {
    }
}
