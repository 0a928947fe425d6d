namespace CheckUpInterFace.PELSAVOWebServiec {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:hl7-org:v3", ConfigurationName="PELSAVOWebServiec.HisAdtBSSoap")]
    public interface HisAdtBSSoap {
        
        // CODEGEN: Generating message contract since the wrapper name (CancelApplicationRequest) of message CancelApplicationRequest does not match the default value (CancelApplication)
        [System.ServiceModel.OperationContractAttribute(Action="urn:hl7-org:v3/JHIP.HIS.BS.HisApplicationBs.CancelApplication", ReplyAction="*")]
        CancelApplicationResponse CancelApplication(CancelApplicationRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (ChangeApplicationRequest) of message ChangeApplicationRequest does not match the default value (ChangeApplication)
        [System.ServiceModel.OperationContractAttribute(Action="urn:hl7-org:v3/JHIP.HIS.BS.HisApplicationBs.ChangeApplication", ReplyAction="*")]
        ChangeApplicationResponse ChangeApplication(ChangeApplicationRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (ECGChangeApplicationRequest) of message ECGChangeApplicationRequest does not match the default value (ECGChangeApplication)
        [System.ServiceModel.OperationContractAttribute(Action="urn:hl7-org:v3/JHIP.HIS.BS.HisApplicationBs.ECGChangeApplication", ReplyAction="*")]
        ECGChangeApplicationResponse ECGChangeApplication(ECGChangeApplicationRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (OpenApplicationRequest) of message OpenApplicationRequest does not match the default value (OpenApplication)
        [System.ServiceModel.OperationContractAttribute(Action="urn:hl7-org:v3/JHIP.HIS.BS.HisApplicationBs.OpenApplication", ReplyAction="*")]
        OpenApplicationResponse OpenApplication(OpenApplicationRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (PISChangeApplicationRequest) of message PISChangeApplicationRequest does not match the default value (PISChangeApplication)
        [System.ServiceModel.OperationContractAttribute(Action="urn:hl7-org:v3/JHIP.HIS.BS.HisApplicationBs.PISChangeApplication", ReplyAction="*")]
        PISChangeApplicationResponse PISChangeApplication(PISChangeApplicationRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (TestApplicationRequest) of message TestApplicationRequest does not match the default value (TestApplication)
        [System.ServiceModel.OperationContractAttribute(Action="urn:hl7-org:v3/JHIP.HIS.BS.HisApplicationBs.TestApplication", ReplyAction="*")]
        TestApplicationResponse TestApplication(TestApplicationRequest request);
        
        // CODEGEN: Generating message contract since the wrapper name (TestRefundRequest) of message TestRefundRequest does not match the default value (TestRefund)
        [System.ServiceModel.OperationContractAttribute(Action="urn:hl7-org:v3/JHIP.HIS.BS.HisApplicationBs.TestRefund", ReplyAction="*")]
        TestRefundResponse TestRefund(TestRefundRequest request);
    }
}
