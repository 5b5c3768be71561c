/*
 * Outer JSON envelope whose Remote_Data member holds the validation reply.
 */
namespace CyviZa.OAuth2.Validation_Code
{
    public class ServerValidationCode
    {
        public Remote_Data Remote_Data = new Remote_Data();
    }
}
