// Stand-in for the bank's API gateway (own code, not the bank's): serves the nine gateway paths on
// the address that BankApiUrl names. Each request is decrypted with its path's key and mode; the
// answer is computed from it and encrypted the same way. 400 when the request can't be decrypted or
// the identifier to echo is missing; 401 for ProposalInfo without Authorization.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using ZALTETEC;

const string Key = "<ENCRYPTION_KEY>", LeadKey = "<LEAD_ENCRYPTION_KEY>";
var app = WebApplication.Create(args);
var debits = new ConcurrentDictionary<string, string>();

Serve("/OTPContextualJSONWrapper/v1/SendOTP", false, Key, (r, c) => Need(r["sendOTP"]?["version"]) is string version
    ? new { SendOTPResponse = new { version, otpKey = Guid.NewGuid().ToString("N") } } : null);
Serve("/CustomerServices/V2/DirectDebit", false, Key, (r, c) =>
{
    if (Need(r["payment"]?["userReferenceNumber"]) is not string reference) return null;
    debits[reference] = "SUCCESS";
    return new { reqReferenceNumber = reference, status = "SUCCESS" };
});
Serve("/enc/ESCROW/getTransactionStatus", true, Key, (r, c) => Need(r["requestMessage"]?["getTransactionStatus"]?["userReferenceNumber"]) is string reference
    ? new { responseMessage = new { getTransactionStatus = new { transactionStatus = debits.GetValueOrDefault(reference, "NOT FOUND") } } } : null);
Serve("/enc/CustomerServices/GetCustomerDetailsOtpCKYC", true, Key, (r, c) => Need(r["customerId"]) is string customerId ? new { customerId } : null);
Serve("/enc/CustomerServices/GetCustomerDetailsCKYC", true, Key, (r, c) => Need(r["customerId"]) is string customerId ? new { customerId } : null);
Serve("/enc/CustomerServices/GetBankDetails", true, Key, (r, c) => Details(r["GetBankDetailsReq"], r["GetBankDetailsReq"]?["ReqBody"]));
Serve("/enc/nominee/GetNomineeDetails", true, Key, (r, c) => Details(r["GetNomineeDetailsReq"], r["GetNomineeDetailsReq"]?["ReqBody"]?["AccNomineeDetails"]));
Serve("/LeadStatus/v1/{traceId}", false, LeadKey, (r, c) => Need(r["externalId"]) is string externalId
    ? new { traceId = c.Request.RouteValues["traceId"], externalId, status = Need(r["status"]) } : null);
app.MapGet("/ProposalInfo/v1", (HttpContext c) =>
{
    if (string.IsNullOrEmpty(c.Request.Headers.Authorization)) return Results.StatusCode(401);
    try
    {
        var query = System.Web.HttpUtility.ParseQueryString(encrypt_decrypt.Decrypt(c.Request.Query["enqp"], LeadKey));
        return Results.Text(encrypt_decrypt.Encrypt(JsonSerializer.Serialize(new { traceId = query["traceId"], verticalCode = query["verticalCode"] }), LeadKey));
    }
    catch (Exception) { return Results.BadRequest(); }
});
app.Run();

string Need(JsonNode node) => node?.GetValue<string>() is string value && value != "" ? value : null;

object Details(JsonNode request, JsonNode body) => Need(body?["AccountNumber"]) is string AccountNumber
    ? new { ReqRefNum = Need(request["ReqHdr"]?["ReqRefNum"]), AccountNumber } : null;

void Serve(string path, bool cbc, string key, Func<JsonNode, HttpContext, object> answer) => app.MapPost(path, async (HttpContext c) =>
{
    try
    {
        string body = await new StreamReader(c.Request.Body).ReadToEndAsync();
        object result = answer(JsonNode.Parse(cbc ? encrypt_decrypt.DecryptCBC(body, key) : encrypt_decrypt.Decrypt(body, key)), c);
        if (result == null) return Results.BadRequest();
        string text = JsonSerializer.Serialize(result);
        return Results.Text(cbc ? encrypt_decrypt.EncryptCBC(text, key) : encrypt_decrypt.Encrypt(text, key));
    }
    catch (Exception) { return Results.BadRequest(); }
});
