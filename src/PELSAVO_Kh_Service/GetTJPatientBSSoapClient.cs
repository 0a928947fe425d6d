using System.ServiceModel;

namespace CheckUpInterFace.PELSAVO_Kh_Service
{
    [MessageContract(WrapperName = "informedconsentRequest", WrapperNamespace = "http://tempuri.org", IsWrapped = true)]
    public class informedconsentRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org", Order = 0)]
        public string message;

        public informedconsentRequest() { }

        public informedconsentRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "informedconsentResponse", WrapperNamespace = "http://tempuri.org", IsWrapped = true)]
    public class informedconsentResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org", Order = 0)]
        public string informedconsentResult;
    }

    /// <summary>
    /// Client of the platform's GetTJPatientBS service; its endpoint comes from the host's config.
    /// </summary>
    public class GetTJPatientBSSoapClient : ClientBase<GetTJPatientBSSoap>
    {
        public string informedconsent(string message)
        {
            // Goes through the WCF channel of the GetTJPatientBSSoap contract; a SOAP fault or
            // failed connection is thrown to the caller.
            return Channel.informedconsent(new informedconsentRequest(message)).informedconsentResult;
        }
    }
}
