using System.Net;
using Xunit;

namespace taltavik.Tests
{
    public class StatusResponseTests
    {
        private static StatusResponse FromException(string message, WebExceptionStatus status)
        {
            WebException we = new WebException(message, status);
            return new StatusResponse(we, we.Message, we.Status.ToString());
        }

        [Fact]
        public void HttpErrorGivesItsCode()
        {
            // The only place 404 appears is inside the message text, so the message must keep the
            // parenthesised code.
            StatusResponse sr = FromException("The remote server returned an error: (404) Not Found.", WebExceptionStatus.ProtocolError);

            Assert.Equal(404, sr.Code);
        }

        [Fact]
        public void ErrorWithoutCodeGives500()
        {
            // This message carries no numeric status, so 500 is expected.
            StatusResponse sr = FromException("The remote name could not be resolved: 'api.cytavio.example'", WebExceptionStatus.NameResolutionFailure);

            Assert.Equal(500, sr.Code);
        }
    }
}
