namespace CheckUpInterFace.PELSAVO_Kh_Service {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org", ConfigurationName="PELSAVO_Kh_Service.GetTJPatientBSSoap")]
    public interface GetTJPatientBSSoap {
        
        // CODEGEN: Generating message contract since the wrapper name (informedconsentRequest) of message informedconsentRequest does not match the default value (informedconsent)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/JHIP.TJ.BS.GetTJPatientBS.informedconsent", ReplyAction="*")]
        informedconsentResponse informedconsent(informedconsentRequest request);
    }
}
