/*
 * Requests an OAuth2 validation code for the current pin and home, exposing the reply through the
 * static Data field and failures through Error_Message.
 */
using CyviZa.OAuth2.Validation_Code;
using Core.Environment;
using Core.Errors;
using System;

namespace Bralalia.Linkers.OAuth2
{
    public static class LinkerValidationCode
    {
        public static String Error_Message;
        /// <summary>
        /// Replaced on every call before the result is checked, so after a false return it may hold
        /// the refused reply or null.
        /// </summary>
        public static Remote_Data Data;

        public static Boolean get_do()
        {
            try
            {
                using(clsValidationCode request = new clsValidationCode())
                {
                    Data = request.createDo(clsEnvironment.Pin,clsEnvironment.Home);

                    if(Data != null)
                    {
                        if (Data.Ack)
                        {
                            return true;
                        }
                        else
                        {
                            // A refusal without an Error object throws here and is reported as
                            // ANDROID_ERROR instead.
                            Error_Message = clsErrorCode.getMessage(Data.Error.Code);
                            return false;
                        }
                    }
                    else
                    {
                        Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.JSON_CONNECT);
                        return false;
                    }
                }


            }catch
            {
                Error_Message = clsErrorCode.getErrorMessage(clsErrorCode.ANDROID_ERROR);
                return false;
            }
        }

    }
}
