using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

namespace ZALTETEC.Tests
{
    // Runs by HTTP against what start.sh starts: the service behind nginx, the bank gateway stand-in, MariaDB.
    public class JobTests
    {
        /// <summary>
        /// Service ends with "/", so operation names are appended directly.
        /// </summary>
        private const string Service = "http://127.0.0.1:8080/Service1.svc/", Gateway = "http://127.0.0.1:8091";
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own token.
        /// </summary>
        private readonly string token = Guid.NewGuid().ToString("N");

        private static async Task<HttpResponseMessage> Send(string path, object body)
        {
            // Anonymous objects are sent as JSON; a null member is serialized as null, as with
            // Nominee(null).
            return await client.PostAsync(Service + path, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));
        }

        // The string operations answer their text as a JSON string, the Message ones as it is.
        private static async Task<string> Call(string path, object body)
        {
            HttpResponseMessage response = await Send(path, body);
            // Any status other than 200 fails here, which is why ErrorPaths uses Send for the
            // fault case.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string text = await response.Content.ReadAsStringAsync();
            // Example: the body "\"abc\"" becomes abc, while a body starting with { is returned
            // unchanged.
            return text.StartsWith("\"") ? JsonSerializer.Deserialize<string>(text) : text;
        }

        // The incoming request's row and the gateway call's row that follows it, as (Uri, Response).
        private string[][] Logs(string path)
        {
            using var connection = new MySqlConnection("Server=127.0.0.1;Database=zaltetec;User ID=zaltetec;Password=zaltetec");
            connection.Open();
            // MAX picks the newest row for this operation whose Request contains the token
            // anywhere. That row and the next one by LogId are returned. If nothing matches, MAX
            // is NULL and the query returns no rows.
            var command = new MySqlCommand("SELECT Uri, Response FROM ServiceLog WHERE LogId >= (SELECT MAX(LogId) FROM ServiceLog"
                + " WHERE Uri = @uri AND Request LIKE @token) ORDER BY LogId LIMIT 2", connection);
            command.Parameters.AddWithValue("@uri", Service + path);
            command.Parameters.AddWithValue("@token", "%" + token + "%");
            using var reader = command.ExecuteReader();
            var rows = new string[2][];
            // With fewer than two rows, the missing entries stay null and indexing them in Job
            // throws.
            for (int i = 0; i < 2 && reader.Read(); i++)
                rows[i] = new[] { reader.GetString(0), reader.IsDBNull(1) ? null : reader.GetString(1) };
            return rows;
        }

        private async Task<JsonNode> Job(string path, object body, string gatewayPath)
        {
            string answer = await Call(path, body);
            string[][] rows = Logs(path);
            // The service must have logged exactly the text it answered.
            Assert.Equal(answer, rows[0][1]);
            // For ProposalInfo the expected path includes "?enqp=", so the query string is checked
            // as well.
            Assert.StartsWith(Gateway + gatewayPath, rows[1][0]);
            Assert.NotEqual(answer, rows[1][1]);
            // Fails the test with FormatException unless the logged gateway response is valid
            // Base64.
            Convert.FromBase64String(rows[1][1]);
            // A non-JSON answer, such as an exception's text, throws here.
            return JsonNode.Parse(answer);
        }

        [Fact]
        public async Task SendOTP()
        {
            JsonNode answer = await Job("SendOTP", new { sendOTP = new { version = token, customerType = "I", customerID = "C1", otpMSG = "OTP" } },
                "/OTPContextualJSONWrapper/v1/SendOTP");
            Assert.Equal(token, (string)answer["SendOTPResponse"]["version"]);
            Assert.False(string.IsNullOrEmpty((string)answer["SendOTPResponse"]["otpKey"]));
        }

        private object Debit(string reference)
        {
            return new { customerId = "C1", otpFlg = "Y", otp = new { key = "K1", value = "123456" }, payment = new { userReferenceNumber = reference, transactionAmount = "100.00" } };
        }

        [Fact]
        public async Task DirectDebit()
        {
            JsonNode answer = await Job("DirectDebit", Debit(token), "/CustomerServices/V2/DirectDebit");
            Assert.Equal(token, (string)answer["reqReferenceNumber"]);
        }

        [Fact]
        public async Task GetTransactionStatus()
        {
            // Uses Call rather than Job, because only the status request's logs are checked; the
            // debit has the gateway record the token as SUCCESS.
            await Call("DirectDebit", Debit(token));
            JsonNode answer = await Job("getTransactionStatus", new { requestMessage = new { getTransactionStatus = new { accountNumber = "A1", userReferenceNumber = token } } },
                "/enc/ESCROW/getTransactionStatus");
            Assert.Equal("SUCCESS", (string)answer["responseMessage"]["getTransactionStatus"]["transactionStatus"]);
        }

        [Fact]
        public async Task CkycWithOtp()
        {
            JsonNode answer = await Job("ckycwithOtp", new { customerId = token, otp = new { key = "K1", value = "123456" } }, "/enc/CustomerServices/GetCustomerDetailsOtpCKYC");
            Assert.Equal(token, (string)answer["customerId"]);
        }

        private object Nominee(string account)
        {
            return new { GetNomineeDetailsReq = new { ReqHdr = new { ChannelId = "ZAL", ReqRefNum = "R" + token }, ReqBody = new { AccNomineeDetails = new { AccountType = "SA", AccountNumber = account } } } };
        }

        [Fact]
        public async Task BankDetail()
        {
            JsonNode answer = await Job("ESB_BankDetail", new { GetBankDetailsReq = new { ReqHdr = new { ChannelId = "ZAL", ReqRefNum = "R" + token }, ReqBody = new { AccountNumber = token } } }, "/enc/CustomerServices/GetBankDetails");
            Assert.Equal(token, (string)answer["AccountNumber"]);
            Assert.Equal("R" + token, (string)answer["ReqRefNum"]);
        }

        [Fact]
        public async Task NomineeDetails()
        {
            JsonNode answer = await Job("ESB_GetNomineeDetails", Nominee(token), "/enc/nominee/GetNomineeDetails");
            Assert.Equal(token, (string)answer["AccountNumber"]);
            Assert.Equal("R" + token, (string)answer["ReqRefNum"]);
        }

        [Fact]
        public async Task CustomerDetails()
        {
            JsonNode answer = await Job("CustomerDetails", new { customerId = token }, "/enc/CustomerServices/GetCustomerDetailsCKYC");
            Assert.Equal(token, (string)answer["customerId"]);
        }

        [Fact]
        public async Task LeadStatus()
        {
            // The traceId in the body becomes the last segment of the gateway path.
            JsonNode answer = await Job("LeadStatus", new { externalId = token, status = "OPEN", traceId = "T" + token }, "/LeadStatus/v1/T" + token);
            Assert.Equal("T" + token, (string)answer["traceId"]);
            Assert.Equal(token, (string)answer["externalId"]);
            Assert.Equal("OPEN", (string)answer["status"]);
        }

        [Fact]
        public async Task ProposalInfo()
        {
            JsonNode answer = await Job("ProposalInfo", new { traceId = token, verticalCode = "V1", Authorization = "Bearer T1" }, "/ProposalInfo/v1?enqp=");
            Assert.Equal(token, (string)answer["traceId"]);
            Assert.Equal("V1", (string)answer["verticalCode"]);
        }

        [Fact]
        public async Task ErrorPaths()
        {
            // A direct debit without payment answers the exception's text.
            Assert.Equal("Object reference not set to an instance of an object", await Call("DirectDebit", new { customerId = token }));

            // The gateway refuses ProposalInfo without Authorization: the error text is answered and logged.
            string answer = await Call("ProposalInfo", new { traceId = token, verticalCode = "V1" });
            // Contains, not Equal, because only the status code within the error text is checked.
            Assert.Contains("401", answer);
            Assert.Equal(answer, Logs("ProposalInfo")[0][1]);

            // The gateway refuses a nominee request without AccountNumber: the answer is not "200_", so the call faults.
            HttpResponseMessage fault = await Send("ESB_GetNomineeDetails", Nominee(null));
            Assert.Equal(HttpStatusCode.InternalServerError, fault.StatusCode);
        }
    }
}
