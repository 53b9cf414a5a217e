/*
 * Declares the WCF REST contract: nine POST operations, each bound by WebInvoke to a relative URI
 * template with JSON request and response bodies. Six return a string, which WCF serializes as a
 * JSON string literal. The three on /CustomerDetails, /LeadStatus and /ProposalInfo return a raw
 * Message, so the implementation writes the response body text itself.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;

namespace ZALTETEC
{
    [ServiceContract]
    public interface IService1
    {
        #region "Skyway"
        /// <summary>
        /// With the default bare body style, the posted JSON object maps straight onto the single
        /// parameter, so the request class's property names must match the JSON keys exactly.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/SendOTP", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]


        string SendOTPReq(SendOTPRequest Req1);

        [OperationContract]
        [WebInvoke(UriTemplate = "/DirectDebit", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]

        string SendAutoDebitReq(SendAutoDebitRequest Req1);

        [OperationContract]
        [WebInvoke(UriTemplate = "/getTransactionStatus", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]
        string GetTransactionReq(getTransactionStatusRequest Req1);

        [OperationContract]
        [WebInvoke(UriTemplate = "/ckycwithOtp", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]
        string CkycWithOtpReq(CKYCWithOTPRequest Req1);

        /// <summary>
        /// The body must be the bankdetailreq shape, whose root key is GetBankDetailsReq; the
        /// parameter name only mirrors the type name.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/ESB_BankDetail", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]
        string Bankdetail(bankdetailreq bankdetailreq);

        [OperationContract]
        [WebInvoke(UriTemplate = "/ESB_GetNomineeDetails", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]
        string Nomineedetail(Nomineereq  nomineereq);

        /// <summary>
        /// Returning Message lets the implementation send the decrypted bank JSON as it is, instead
        /// of as a quoted string like the string operations do.
        /// </summary>
        [OperationContract]
        [System.ServiceModel.Web.WebInvoke(UriTemplate = "/CustomerDetails", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json, Method = "POST")]
       
        Message CkycReq(CustomerDetailsrequest Req1);

        [OperationContract]
        [WebInvoke(UriTemplate = "/LeadStatus", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]
        Message GetLeadStatus(LeadStatusReq Lead);

        [OperationContract]
        [WebInvoke(UriTemplate = "/ProposalInfo", RequestFormat = System.ServiceModel.Web.WebMessageFormat.Json, ResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json,
        Method = "POST")]
        Message GetProposalInfo(ProposalInfoReq Proposal);
        #endregion
    }
}
