/*
 * Sends HTTP requests synchronously through one shared HttpClient and hands the response text back
 * through the ref parameter. Every public method goes through Send, which builds the message, adds
 * the request text as a UTF-8 text/plain body when there is one, and adds at most one header. Most
 * methods then pass the result to Body, which throws on a non-success status before reading the
 * text. callApiNomineeDetail skips that check and answers the status code together with the body.
 */
using System.Net.Http;
using System.Text;

namespace ZALTETEC
{
    public class APIRequest
    {
        /// <summary>
        /// Static, so every APIRequest instance shares one client and its connection pool.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        public void SendOTPAPIRequest(string URL, string request, ref string response)
        {
            response = Body(Send(HttpMethod.Post, URL, request, null, null));
        }

        public void APIRequestEncrypted(string URL, string request, ref string response, string UserRefNo)
        {
            response = Body(Send(HttpMethod.Post, URL, request, "UserRefNo", UserRefNo));
        }

        public void callApi(string URL, string request, ref string response)
        {
            response = Body(Send(HttpMethod.Post, URL, request, null, null));
        }

        public void APIRequestGetBankDetails(string URL, string request, ref string response)
        {
            response = Body(Send(HttpMethod.Post, URL, request, null, null));
        }

        // Answers "<status code>_<body>".
        public void callApiNomineeDetail(string URL, string request, ref string response)
        {
            HttpResponseMessage result = Send(HttpMethod.Post, URL, request, null, null);
            // No status check here: a 400 with body "x" gives "400_x" rather than an exception.
            response = (int)result.StatusCode + "_" + result.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        public void callLeadstatusApi(string URL, string request, ref string response)
        {
            response = Body(Send(HttpMethod.Post, URL, request, null, null));
        }

        public void callProposalInfoApi(string URL, ProposalInfoReq Proposal, ref string response)
        {
            // GET with no body; when Proposal.Authorization is null, Send adds no header.
            response = Body(Send(HttpMethod.Get, URL, null, "Authorization", Proposal.Authorization));
        }

        private HttpResponseMessage Send(HttpMethod method, string URL, string request, string header, string value)
        {
            HttpRequestMessage message = new HttpRequestMessage(method, URL);
            if (request != null)
            {
                message.Content = new StringContent(request, Encoding.UTF8, "text/plain");
            }
            if (value != null)
            {
                // The header name is used only when a value is given; TryAddWithoutValidation adds
                // it without checking its format.
                message.Headers.TryAddWithoutValidation(header, value);
            }
            // Blocks the calling thread until the response arrives.
            return client.SendAsync(message).GetAwaiter().GetResult();
        }

        private string Body(HttpResponseMessage result)
        {
            // Throws HttpRequestException for a non-2xx status, so response is never assigned and
            // the caller's variable keeps its old value.
            return result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }
    }
}
