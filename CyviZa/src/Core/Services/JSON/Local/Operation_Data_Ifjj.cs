/*
 * Operation data whose Op is text, used to carry the session id with the code inserted.
 */
namespace Core.Services.JSON.Local
{
    public class Operation_Data_Ifjj
    {
        public string Op;
        public string Arguments;
    }
}
