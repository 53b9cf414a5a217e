/*
 * Bridges JSON calls on the IService1 endpoints to a bank API whose base address comes from the
 * BankApiUrl app setting; the classes above the service fix the JSON shape of each request. Most
 * operations serialize their argument with JavaScriptSerializer and encrypt that text with
 * encrypt_decrypt: the CBC pair for the /enc/ endpoints and the plain Encrypt/Decrypt pair for
 * SendOTP, DirectDebit, LeadStatus and ProposalInfo. Each operation then inserts two rows through
 * sp_TPA_InsertServiceLog, calls an APIRequest method and decrypts the reply. The ids returned by
 * those inserts are kept until the reply arrives, because SP_UpdateLogs fills in each row's
 * response by id. String operations return the decrypted text, and the Message operations wrap it
 * in a text response with a JSON content type.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace ZALTETEC
{
    /// <summary>
    /// Root of the getTransactionStatus body. JavaScriptSerializer emits property names exactly as
    /// declared, so this casing becomes the JSON keys in the text that is encrypted.
    /// </summary>
    public class getTransactionStatusRequest
    {
        public requestMessage requestMessage { get; set; }
    }

    public class requestMessage
    {
        public getTransactionStatus1 getTransactionStatus { get; set; }
    }

    /// <summary>
    /// The suffix 1 keeps this request-side class apart from the response-side getTransactionStatus
    /// class, while the property name keeps the same JSON key in both directions.
    /// </summary>
    public class getTransactionStatus1
    {
        public string accountNumber { get; set; }
        public string acctType { get; set; }
        public string date { get; set; }
        public string userReferenceNumber { get; set; }
    }

    public class getTransactionStatusResponse
    {

        public responseMessage responseMessage { get; set; }
    }

    public class responseMessage
    {
        public getTransactionStatus getTransactionStatus { get; set; }
    }

    public class getTransactionStatus
    {
        public string transactionStatus { get; set; }
    }
    
    /// <summary>
    /// Trimmed form of LeadStatusReq without traceId. GetLeadStatus copies externalId and status
    /// into it, so traceId goes in the URL path and not in the encrypted body.
    /// </summary>
    public class LeadRequest
    {
        public string externalId { get; set; }
        public string status { get; set; }
    }
    /// <summary>
    /// Inbound /LeadStatus body; GetLeadStatus splits it between the URL and a LeadRequest.
    /// </summary>
    public class LeadStatusReq
    {
        public string externalId { get; set; }
        public string status { get; set; }
        public string traceId { get; set; }
    }

    public class AccNomineeDetails
    {
        public string AccountType { get; set; }
        public string AccountNumber { get; set; }
    }

    /// <summary>
    /// Nominee lookup envelope: Nomineereq holds GetNomineeDetailsReq, which holds ReqHdr and
    /// ReqBody2, which holds AccNomineeDetails. The nesting is serialized unchanged into the
    /// plaintext that gets encrypted.
    /// </summary>
    public class GetNomineeDetailsReq
    {
        public ReqHdr ReqHdr { get; set; }
        public ReqBody2 ReqBody { get; set; }
    }

    /// <summary>
    /// Distinct from ReqBody, which holds the bank-detail AccountNumber. Both still appear under
    /// the JSON key ReqBody because the properties that hold them are named ReqBody.
    /// </summary>
    public class ReqBody2
    {
        public AccNomineeDetails AccNomineeDetails { get; set; }
    }

    public class Nomineereq
    {
        public GetNomineeDetailsReq GetNomineeDetailsReq { get; set; }
    }

    /// <summary>
    /// Header shared by the bank-detail and nominee envelopes.
    /// </summary>
    public class ReqHdr
    {
        public string ChannelId { get; set; }
        public string ReqRefNum { get; set; }
    }

    public class ReqBody
    {
        public string AccountNumber { get; set; }
    }

    public class GetBankDetailsReq
    {
        public ReqHdr ReqHdr { get; set; }
        public ReqBody ReqBody { get; set; }
    }

    public class bankdetailreq
    {
        public GetBankDetailsReq GetBankDetailsReq { get; set; }
    }

    /// <summary>
    /// Reuses the otp key/value type that SendAutoDebitRequest also carries.
    /// </summary>
    public class CKYCWithOTPRequest
    {
        public string customerId { get; set; }
        public otp otp { get; set; }
    }

    public class CustomerDetailsrequest
    {
        public string customerId { get; set; }
    }
    /// <summary>
    /// Only traceId and verticalCode go into the encrypted enqp query value. The whole object,
    /// Authorization included, is written to the service log and passed to callProposalInfoApi.
    /// </summary>
    public class ProposalInfoReq
    {
     
        public string traceId { get; set; }
        public string verticalCode { get; set; }
        public string Authorization { get; set; }

    }

    /// <summary>
    /// SendAutoDebitReq reads payment.userReferenceNumber before serializing. A null payment
    /// therefore throws, and the caller gets the exception message instead of a bank reply.
    /// </summary>
    public class SendAutoDebitRequest
    {
        public string customerId { get; set; }
        public string otpFlg { get; set; }
        public otp otp { get; set; }
        public payment payment { get; set; }
    }

    public class otp
    {
        public string key { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// Every field is a string, so transactionAmount and the account ids are sent exactly as the
    /// caller formatted them, with no numeric checks here.
    /// </summary>
    public class payment
    {
        public string userId { get; set; }
        public string userReferenceNumber { get; set; }
        public string bankCode { get; set; }
        public string channel { get; set; }
        public string transactionBranch { get; set; }
        public string txnCode { get; set; }
        public string transactionAmount { get; set; }
        public string narrative { get; set; }
        public string fromAccountId { get; set; }
        public string toAccountId { get; set; }
        public string referenceNo1 { get; set; }
        public string referenceNo2 { get; set; }
        public string referenceNo3 { get; set; }
    }

    public class SendAutoDebitResponse
    {
        public string reqReferenceNumber { get; set; }
        public string errorCode { get; set; }
        public string externalReferenceNo { get; set; }
        public string isOverriden { get; set; }
        public string isServiceChargeApplied { get; set; }
        public string memo { get; set; }
        public string replyCode { get; set; }
        public string replyText { get; set; }
        public string spReturnValue { get; set; }
        public string status { get; set; }
    }


    /// <summary>
    /// The SendOTP body nests its fields under the key sendOTP; the reply class SendOTPRes uses a
    /// capitalised SendOTPResponse root.
    /// </summary>
    public class SendOTPRequest
    {
        public SendOTP sendOTP { get; set; }
    }

    public class SendOTP
    {
        public string version { get; set; }
        public string customerType { get; set; }
        public string customerID { get; set; }
        public string otpMSG { get; set; }
    }

    public class SendOTPRes
    {
        public SendOTPResponse SendOTPResponse { get; set; }
    }

    public class SendOTPResponse
    {
        public string version { get; set; }
        public string otpKey { get; set; }
        public string mobileNo { get; set; }
        public string emailID { get; set; }
    }

    /// <summary>
    /// Holds no instance fields: every operation builds its own DAL, Hashtable and APIRequest, so
    /// concurrent calls share nothing through the service object.
    /// </summary>
    public class Service1 : IService1
    {
        public string SendOTPReq(SendOTPRequest Req1)
        {
            string strRequest = string.Empty;
            DAL dal = new DAL();
            Hashtable ht = new Hashtable();
            string response1 = string.Empty;
            string encryptedRequest = string.Empty;
            string strRes = string.Empty;
            // The same key decrypts the reply below. This endpoint uses the non-CBC
            // Encrypt/Decrypt pair, as DirectDebit does.
            string key = "<ENCRYPTION_KEY>";
            // If the BankApiUrl setting is missing, null concatenates as an empty string and only
            // the relative path remains.
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/OTPContextualJSONWrapper/v1/SendOTP";
            APIRequest Apircall = new APIRequest();

            try
            {
                // Serialized before logging, so the inbound log row stores exactly the plaintext
                // that is then encrypted.
                strRequest = new JavaScriptSerializer().Serialize(Req1);

                encryptedRequest = encrypt_decrypt.Encrypt(strRequest, key);

                // ht is reused for every stored-procedure call, so it is cleared first;
                // Hashtable.Add throws on a duplicate key.
                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                // The returned integer identifies the inbound log row. It is passed back as @Id to
                // SP_UpdateLogs once the decrypted response is known.
                int ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", encryptedRequest);
                // The second row records the outbound URL and ciphertext; ID1 later receives the
                // raw encrypted reply.
                int ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                // response1 is filled through ref. If this call throws, neither log row gets a
                // response and the exception text becomes the return value.
                Apircall.SendOTPAPIRequest(URL, encryptedRequest, ref response1);

                // If the reply is not ciphertext for this key, Decrypt throws here, before either
                // update, so the raw reply is not logged.
                strRes = encrypt_decrypt.Decrypt(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", strRes.ToString());
                // The inbound row gets plaintext and the outbound row gets the raw reply, so each
                // row holds its request and response in the same form.
                dal.execute_sprc("SP_UpdateLogs", ht);

                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                return strRes;

            }
            catch (Exception ex)
            {

                // Exception text replaces the decrypted reply; no HTTP error status is set here,
                // so callers must tell the two apart by content.
                return ex.Message;
            }

        }

        public string SendAutoDebitReq(SendAutoDebitRequest Req1)
        {
            string strRequest = string.Empty;
            DAL dal = new DAL();
            Hashtable ht = new Hashtable();
            string response1 = string.Empty;
            string encryptedRequest = string.Empty;
            string strRes = string.Empty;
            string key = "<ENCRYPTION_KEY>";
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/CustomerServices/V2/DirectDebit";
            APIRequest Apircall = new APIRequest();
            string UserRefNo = string.Empty;

            try
            {
                // Read before serialization because APIRequestEncrypted takes the reference number
                // as a separate argument alongside the ciphertext.
                UserRefNo = Req1.payment.userReferenceNumber;
                strRequest = new JavaScriptSerializer().Serialize(Req1);

                encryptedRequest = encrypt_decrypt.Encrypt(strRequest, key);

                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                int ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", encryptedRequest);
                int ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                // This endpoint uses APIRequestEncrypted, not SendOTPAPIRequest or callApi.
                Apircall.APIRequestEncrypted(URL, encryptedRequest, ref response1, UserRefNo);

                strRes = encrypt_decrypt.Decrypt(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", strRes.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                return strRes;

            }
            catch (Exception ex)
            {

                return ex.Message;
            }
        }

        public string GetTransactionReq(getTransactionStatusRequest Req1)
        {
            string strRequest = string.Empty;
            string encryptedRequest = string.Empty;
            string response1 = string.Empty;
            string strRes = string.Empty;
            string key = "<ENCRYPTION_KEY>";
            DAL dal = new DAL();
            Hashtable ht = new Hashtable();
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/enc/ESCROW/getTransactionStatus";
            APIRequest Apircall = new APIRequest();
            try
            {
                strRequest = new JavaScriptSerializer().Serialize(Req1);

                // The ESCROW status call uses the CBC pair, so the reply must be decrypted with
                // DecryptCBC and the same key.
                encryptedRequest = encrypt_decrypt.EncryptCBC(strRequest, key);

                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                int ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", strRequest);
                int ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                // callApi is also used by CkycWithOtpReq and CkycReq; only the URL and payload
                // differ.
                Apircall.callApi(URL, encryptedRequest, ref response1);

                strRes = encrypt_decrypt.DecryptCBC(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", strRes.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);
                return strRes;
            }
            catch (Exception ex)
            {

                return ex.Message;
            }
        }

        public string CkycWithOtpReq(CKYCWithOTPRequest Req1)
        {
            DAL dal = new DAL();
            Hashtable ht = new Hashtable();
            string strRequest = string.Empty;
            string response1 = string.Empty;
            string encryptedRequest = string.Empty;
            string strRes = string.Empty;
            string key = "<ENCRYPTION_KEY>";
            // Same CBC flow as GetTransactionReq; only the endpoint path and the request type
            // differ.
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/enc/CustomerServices/GetCustomerDetailsOtpCKYC";
            APIRequest Apircall = new APIRequest();

            try
            {
                strRequest = new JavaScriptSerializer().Serialize(Req1);

                encryptedRequest = encrypt_decrypt.EncryptCBC(strRequest, key);

                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                int ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", encryptedRequest);
                int ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                Apircall.callApi(URL, encryptedRequest, ref response1);

                strRes = encrypt_decrypt.DecryptCBC(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", strRes.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);
                return strRes;

            }
            catch (Exception ex)
            {

                return ex.Message;
            }
        }

        public string Bankdetail(bankdetailreq bankdetailreq)
        {
            string strRequest = string.Empty;
            string strRes = string.Empty;
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/enc/CustomerServices/GetBankDetails";
            DAL dal = new DAL();
            string encryptedRequest = string.Empty;
            string response1 = string.Empty;
            string key = "<ENCRYPTION_KEY>";
            Hashtable ht = new Hashtable();
            APIRequest Apircall = new APIRequest();
            try
            {
                strRequest = new JavaScriptSerializer().Serialize(bankdetailreq);

                encryptedRequest = encrypt_decrypt.EncryptCBC(strRequest, key);


                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                int ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", encryptedRequest);
                int ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                // Bank details go through APIRequestGetBankDetails rather than callApi.
                Apircall.APIRequestGetBankDetails(URL, encryptedRequest, ref response1);

                strRes = encrypt_decrypt.DecryptCBC(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", strRes.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                return strRes;

            }
            catch (Exception ex)
            {

                return ex.Message;
            }
        }

        public string Nomineedetail(Nomineereq nomineereq)
        {
            string strRequest = string.Empty;
            string response1 = string.Empty;
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/enc/nominee/GetNomineeDetails";
            DAL dal = new DAL();
            string encryptedRequest = string.Empty;
            string RESPONSE = string.Empty;
            string key = "<ENCRYPTION_KEY>";
            
            Hashtable ht = new Hashtable();
            APIRequest Apircall = new APIRequest();
            try
            {
                strRequest = new JavaScriptSerializer().Serialize(nomineereq);

                encryptedRequest = encrypt_decrypt.EncryptCBC(strRequest, key);


                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                int ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", encryptedRequest);
                int ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                Apircall.callApiNomineeDetail(URL, encryptedRequest, ref response1);

                // A 200_ prefix may arrive ahead of the ciphertext. Replace removes every
                // occurrence, so "200_abc" becomes "abc" and DecryptCBC sees only ciphertext.
                RESPONSE = response1.Replace("200_", "");

                var strRes = encrypt_decrypt.DecryptCBC(RESPONSE, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", strRes.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                ht.Clear();
                ht.Add("@Id", ID1);
                // Unlike the other operations, this stores the reply with the prefix already
                // stripped.
                ht.Add("@ResMessage", RESPONSE.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);
                return strRes;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same CBC flow as CkycWithOtpReq but without an OTP, and the result is wrapped as a
        /// Message.
        /// </summary>
        public System.ServiceModel.Channels.Message CkycReq(CustomerDetailsrequest Req1)
        {
            DAL dal = new DAL();
            Hashtable ht = new Hashtable();
            string strRequest = string.Empty;
            string response1 = string.Empty;
            string encryptedRequest = string.Empty;
            string strRes = string.Empty;
            string key = "<ENCRYPTION_KEY>";
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/enc/CustomerServices/GetCustomerDetailsCKYC";
            APIRequest Apircall = new APIRequest();

            try
            {
                strRequest = new JavaScriptSerializer().Serialize(Req1);

                encryptedRequest = encrypt_decrypt.EncryptCBC(strRequest, key);

                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                int ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", encryptedRequest);
                int ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                Apircall.callApi(URL, encryptedRequest, ref response1);

                strRes = encrypt_decrypt.DecryptCBC(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", strRes.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);


                // CreateTextResponse writes strRes unquoted with a JSON content type, so the
                // decrypted bank JSON reaches the client unchanged.
                Message jsonResponse = WebOperationContext.Current.CreateTextResponse(strRes, "application/json; charset=utf-8", Encoding.UTF8);

                return jsonResponse;

            }
            catch (Exception ex)
            {
                // The exception text is sent with the same JSON content type, and no log row is
                // updated on this path.
                response1 = ex.Message;


                Message jsonResponse = WebOperationContext.Current.CreateTextResponse(response1, "application/json; charset=utf-8", Encoding.UTF8);

                return jsonResponse;


            }
        }

        public System.ServiceModel.Channels.Message GetLeadStatus(LeadStatusReq Lead)
        {
            DAL dal = new DAL();
            Hashtable ht = new Hashtable();
            string strRequest = string.Empty;
            string encryptedRequest = string.Empty;
            LeadRequest leadreq = new LeadRequest();
            // The lead and proposal calls use this separate key with the non-CBC Encrypt/Decrypt
            // pair.
            string key = "<LEAD_ENCRYPTION_KEY>";
            string response1 = string.Empty;
            string Res = string.Empty;
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/LeadStatus/v1/";
            APIRequest Apircall = new APIRequest();
            // Declared outside try so the catch block can update the inbound row. If the failure
            // happens before the first insert, ID is still 0 and the update is sent with @Id 0.
            int ID = 0;
            int ID1 = 0;


            try
            {
                strRequest = new JavaScriptSerializer().Serialize(Lead);
                // traceId becomes the last path segment, so "T1" gives a URL ending in
                // /LeadStatus/v1/T1. A null traceId leaves the URL ending in the slash, and a null
                // Lead throws here.
                URL += Lead.traceId;
                leadreq.externalId = Lead.externalId;
                leadreq.status = Lead.status;
                strRequest = new JavaScriptSerializer().Serialize(leadreq);



                encryptedRequest = encrypt_decrypt.Encrypt(strRequest, key);

                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                // The outbound row logs an empty message, so the encrypted body is not recorded.
                ht.Add("@RequestMessage", "");
                ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                Apircall.callLeadstatusApi(URL, encryptedRequest, ref response1);

                // Here the raw reply is logged before decrypting, so it is kept even if Decrypt
                // throws.
                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                Res = encrypt_decrypt.Decrypt(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", Res.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);


                Message jsonResponse = WebOperationContext.Current.CreateTextResponse(Res, "application/json; charset=utf-8", Encoding.UTF8);

                return jsonResponse;
            }
            catch (Exception ex)
            {
                // The catch writes the exception text onto the inbound row only; ID1 keeps no
                // response.
                response1 = ex.Message;

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                Message jsonResponse = WebOperationContext.Current.CreateTextResponse(response1, "application/json; charset=utf-8", Encoding.UTF8);

                return jsonResponse;


            }
        }

        public System.ServiceModel.Channels.Message GetProposalInfo(ProposalInfoReq Proposal)
        {

            DAL dal = new DAL();
            Hashtable ht = new Hashtable();
            string strRequest = string.Empty;
            string response1 = string.Empty;
            int ID = 0;
            int ID1 = 0;
            string Res = string.Empty;
            string URL = ConfigurationManager.AppSettings["BankApiUrl"] + "/ProposalInfo/v1?enqp=";
            APIRequest Apircall = new APIRequest();
            string key = "<LEAD_ENCRYPTION_KEY>";

            try
            {
                strRequest = new JavaScriptSerializer().Serialize(Proposal);

                // Only these two fields are encrypted. For example, traceId T1 and verticalCode V2
                // give the plaintext "traceId=T1&verticalCode=V2".
                string text = "traceId="+ Proposal.traceId+ "&verticalCode="+ Proposal.verticalCode;

                var encryptedText = encrypt_decrypt.Encrypt(text, key);

                // URL-encoding lets reserved characters in the ciphertext pass through intact as
                // the enqp query value.
                var enqp = HttpUtility.UrlEncode(encryptedText);

                URL = URL + enqp;

                ht.Clear();
                ht.Add("@RequestUri", System.Web.HttpContext.Current.Request.Url.ToString());
                ht.Add("@RequestMessage", strRequest);
                ID = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                ht.Clear();
                ht.Add("@RequestUri", URL.ToString());
                ht.Add("@RequestMessage", "");
                ID1 = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", ht);

                // The request object is passed, not the ciphertext; the encrypted text reaches the
                // bank only through the enqp part of URL.
                Apircall.callProposalInfoApi(URL, Proposal, ref response1);

                ht.Clear();
                ht.Add("@Id", ID1);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                // As in GetLeadStatus, the raw reply is already logged against ID1 before this
                // Decrypt can throw.
                Res = encrypt_decrypt.Decrypt(response1, key);

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", Res.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                Message jsonResponse = WebOperationContext.Current.CreateTextResponse(Res, "application/json; charset=utf-8", Encoding.UTF8);

                return jsonResponse;
            }
            catch (Exception ex)
            {
                // On failure only the inbound row gets the exception text, and that same text is
                // returned with a JSON content type.
                response1 = ex.Message;

                ht.Clear();
                ht.Add("@Id", ID);
                ht.Add("@ResMessage", response1.ToString());
                dal.execute_sprc("SP_UpdateLogs", ht);

                Message jsonResponse = WebOperationContext.Current.CreateTextResponse(response1, "application/json; charset=utf-8", Encoding.UTF8);

                return jsonResponse;
            }
        }
    }
}
