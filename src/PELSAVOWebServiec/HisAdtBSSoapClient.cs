/*
 * Defines the SOAP messages of the HisAdtBS service and a client for two of its operations. Each
 * request is wrapped in an element named after the operation plus Request, in the urn:hl7-org:v3
 * namespace, and its single body member carries the message text. Each response wraps one string
 * named after the operation plus Result. The client builds a request from the caller's text, sends
 * it over the WCF channel of the HisAdtBSSoap contract and returns the string it unwraps from the
 * reply.
 */
using System.ServiceModel;

namespace CheckUpInterFace.PELSAVOWebServiec
{
    // Message contracts of HisAdtBSSoap: each request wraps the message text, each response the
    // platform's string result.

    [MessageContract(WrapperName = "CancelApplicationRequest", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class CancelApplicationRequest
    {
        /// <summary>
        /// The field's name becomes the body element's name, message, in the same namespace as the
        /// wrapper. Order 0 places it first, as the only member.
        /// </summary>
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string message;

        /// <summary>
        /// The parameterless constructor leaves message null; the other constructor sets the text
        /// to send.
        /// </summary>
        public CancelApplicationRequest() { }

        public CancelApplicationRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "CancelApplicationResponse", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class CancelApplicationResponse
    {
        /// <summary>
        /// Filled from the element of exactly this name in the urn:hl7-org:v3 namespace inside the
        /// reply's wrapper.
        /// </summary>
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string CancelApplicationResult;
    }

    /// <summary>
    /// Same shape as the cancel pair, with ChangeApplication in the wrapper and result names.
    /// </summary>
    [MessageContract(WrapperName = "ChangeApplicationRequest", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class ChangeApplicationRequest
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string message;

        public ChangeApplicationRequest() { }

        public ChangeApplicationRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "ChangeApplicationResponse", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class ChangeApplicationResponse
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string ChangeApplicationResult;
    }

    /// <summary>
    /// Same shape again, under the ECGChangeApplication names.
    /// </summary>
    [MessageContract(WrapperName = "ECGChangeApplicationRequest", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class ECGChangeApplicationRequest
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string message;

        public ECGChangeApplicationRequest() { }

        public ECGChangeApplicationRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "ECGChangeApplicationResponse", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class ECGChangeApplicationResponse
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string ECGChangeApplicationResult;
    }

    /// <summary>
    /// The request that OpenApplication below sends.
    /// </summary>
    [MessageContract(WrapperName = "OpenApplicationRequest", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class OpenApplicationRequest
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string message;

        public OpenApplicationRequest() { }

        public OpenApplicationRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "OpenApplicationResponse", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class OpenApplicationResponse
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string OpenApplicationResult;
    }

    /// <summary>
    /// Same shape, under the PISChangeApplication names.
    /// </summary>
    [MessageContract(WrapperName = "PISChangeApplicationRequest", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class PISChangeApplicationRequest
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string message;

        public PISChangeApplicationRequest() { }

        public PISChangeApplicationRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "PISChangeApplicationResponse", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class PISChangeApplicationResponse
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string PISChangeApplicationResult;
    }

    /// <summary>
    /// The request that TestApplication below sends.
    /// </summary>
    [MessageContract(WrapperName = "TestApplicationRequest", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class TestApplicationRequest
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string message;

        public TestApplicationRequest() { }

        public TestApplicationRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "TestApplicationResponse", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class TestApplicationResponse
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string TestApplicationResult;
    }

    /// <summary>
    /// Same shape, under the TestRefund names.
    /// </summary>
    [MessageContract(WrapperName = "TestRefundRequest", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class TestRefundRequest
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string message;

        public TestRefundRequest() { }

        public TestRefundRequest(string message) { this.message = message; }
    }

    [MessageContract(WrapperName = "TestRefundResponse", WrapperNamespace = "urn:hl7-org:v3", IsWrapped = true)]
    public class TestRefundResponse
    {
        [MessageBodyMember(Namespace = "urn:hl7-org:v3", Order = 0)]
        public string TestRefundResult;
    }

    /// <summary>
    /// Client of the platform's HisAdtBS service; its endpoint comes from the host's config.
    /// </summary>
    public class HisAdtBSSoapClient : ClientBase<HisAdtBSSoap>
    {
        /// <summary>
        /// Wraps the text in an OpenApplicationRequest and waits for the reply. The channel opens
        /// on first use, and a SOAP fault or failed connection reaches the caller as an exception
        /// rather than as a result string.
        /// </summary>
        public string OpenApplication(string message)
        {
            return Channel.OpenApplication(new OpenApplicationRequest(message)).OpenApplicationResult;
        }

        /// <summary>
        /// Same round trip as OpenApplication, using the TestApplication messages.
        /// </summary>
        public string TestApplication(string message)
        {
            return Channel.TestApplication(new TestApplicationRequest(message)).TestApplicationResult;
        }
    }
}
