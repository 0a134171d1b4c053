namespace MirenoClient
{
    using System.Diagnostics;
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IMirenoService")]
    public interface IMirenoService
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMirenoService/ImportToHybris", ReplyAction="http://tempuri.org/IMirenoService/ImportToHybrisResponse")]
        void ImportToHybris(bool isNgEcat, string projectId, string projectName);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMirenoService/ImportToHybris", ReplyAction="http://tempuri.org/IMirenoService/ImportToHybrisResponse")]
        System.Threading.Tasks.Task ImportToHybrisAsync(bool isNgEcat, string projectId, string projectName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMirenoService/ExportFromHybris", ReplyAction="http://tempuri.org/IMirenoService/ExportFromHybrisResponse")]
        void ExportFromHybris(bool isNgEcat, string projectId, string projectName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMirenoService/ExportFromHybris", ReplyAction="http://tempuri.org/IMirenoService/ExportFromHybrisResponse")]
        System.Threading.Tasks.Task ExportFromHybrisAsync(bool isNgEcat, string projectId, string projectName);       
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class MirenoServiceClient : System.ServiceModel.ClientBase<IMirenoService>, IMirenoService
    {
        
        public MirenoServiceClient()
        {
        }
        
        public MirenoServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public MirenoServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public MirenoServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public MirenoServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
       
        public void ImportToHybris(bool isNgEcat, string projectId, string projectName)
        {
            base.Channel.ImportToHybris(isNgEcat, projectId, projectName);
        }

        public Task ImportToHybrisAsync(bool isNgEcat, string projectId, string projectName)
        {
            return base.Channel.ImportToHybrisAsync(isNgEcat, projectId, projectName);
        }
        
        public void ExportFromHybris(bool isNgEcat, string projectId, string projectName)
        {
            base.Channel.ExportFromHybris(isNgEcat, projectId, projectName);
        }
        
        public Task ExportFromHybrisAsync(bool isNgEcat, string projectId, string projectName)
        {
            return base.Channel.ExportFromHybrisAsync(isNgEcat, projectId, projectName);
        }

    }

}
