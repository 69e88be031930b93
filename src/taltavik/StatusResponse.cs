/*
 * Holds the outcome of one probe: either a real HTTP status, or the WebException with its message,
 * status name and a numeric code taken from the message text.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace taltavik
{
    public class StatusResponse
    {
        //code could be actual code or exception/error code
        public int Code;
        public HttpStatusCode StatusCode;
        public WebException Exception;
        public string ExceptionMsg;
        public string ExceptionStatus;
        public StatusResponse(int code, HttpStatusCode statusCode)
        {
            Code = code;
            StatusCode = statusCode;
            Exception = null;
            ExceptionMsg = String.Empty;
            ExceptionStatus = String.Empty;
        }
        public StatusResponse(WebException we, string exceptionMsg, string exceptionStatus)
        {
            // SeeOther fills StatusCode on the exception path, and GetStatus checks Exception
            // before it looks at StatusCode.
            StatusCode = HttpStatusCode.SeeOther;
            Exception = we;
            ExceptionMsg = exceptionMsg;
            ExceptionStatus = exceptionStatus;

            // pull out HTTP status code from exception message
            Regex rgx = new Regex("([0-9]{3})", RegexOptions.Compiled);
            MatchCollection mc = rgx.Matches(exceptionMsg);
            // The first run of three digits wins, e.g. "(404) Not Found" gives 404. A message with
            // no such run falls back to 500.
            Code = (mc.Count > 0) ? int.Parse(mc[0].Value) : 500;
        }
    }
}
