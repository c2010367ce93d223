namespace cardsandkeys.VentopayMocca {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CustomBinding_IUniflowService", Namespace="http://tempuri.org/")]
    public partial class UniflowService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback IsAliveOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetBudgetOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetTransactionOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public UniflowService() {
            this.Url = global::cardsandkeys.Properties.Settings.Default.cardsandkeys_VentopayMocca_UniflowService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event IsAliveCompletedEventHandler IsAliveCompleted;
        
        public event GetBudgetCompletedEventHandler GetBudgetCompleted;
        
        public event SetTransactionCompletedEventHandler SetTransactionCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://MomBudgetService.org/IUniflowService/IsAlive", RequestNamespace="http://MomBudgetService.org/", ResponseNamespace="http://MomBudgetService.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void IsAlive(out bool IsAliveResult, [System.Xml.Serialization.XmlIgnoreAttribute()] out bool IsAliveResultSpecified) {
            object[] results = this.Invoke("IsAlive", new object[0]);
            IsAliveResult = ((bool)(results[0]));
            IsAliveResultSpecified = ((bool)(results[1]));
        }
        
        public void IsAliveAsync() {
            this.IsAliveAsync(null);
        }
        
        public void IsAliveAsync(object userState) {
            if ((this.IsAliveOperationCompleted == null)) {
                this.IsAliveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsAliveOperationCompleted);
            }
            this.InvokeAsync("IsAlive", new object[0], this.IsAliveOperationCompleted, userState);
        }
        
        private void OnIsAliveOperationCompleted(object arg) {
            if ((this.IsAliveCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsAliveCompleted(this, new IsAliveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://MomBudgetService.org/GetBudget", RequestNamespace="http://MomBudgetService.org/", ResponseNamespace="http://MomBudgetService.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetBudget(string BcVersion, string CustomerCode, decimal Decimals, string UserIdentity) {
            object[] results = this.Invoke("GetBudget", new object[] {
                        BcVersion,
                        CustomerCode,
                        Decimals,
                        UserIdentity});
            return ((System.Xml.XmlNode)(results[0]));
        }
        
        public void GetBudgetAsync(string BcVersion, string CustomerCode, decimal Decimals, string UserIdentity) {
            this.GetBudgetAsync(BcVersion, CustomerCode, Decimals, UserIdentity, null);
        }
        
        public void GetBudgetAsync(string BcVersion, string CustomerCode, decimal Decimals, string UserIdentity, object userState) {
            if ((this.GetBudgetOperationCompleted == null)) {
                this.GetBudgetOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetBudgetOperationCompleted);
            }
            this.InvokeAsync("GetBudget", new object[] {
                        BcVersion,
                        CustomerCode,
                        Decimals,
                        UserIdentity}, this.GetBudgetOperationCompleted, userState);
        }
        
        private void OnGetBudgetOperationCompleted(object arg) {
            if ((this.GetBudgetCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetBudgetCompleted(this, new GetBudgetCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://MomBudgetService.org/SetTransaction", RequestNamespace="http://MomBudgetService.org/", ResponseNamespace="http://MomBudgetService.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode SetTransaction(string BcVersion, string CustomerCode, decimal Decimals, string UserIdentity, decimal Amount, [System.Xml.Serialization.XmlArrayItemAttribute("ArrayOfString")] [System.Xml.Serialization.XmlArrayItemAttribute(NestingLevel=1)] string[][] TransactionData) {
            object[] results = this.Invoke("SetTransaction", new object[] {
                        BcVersion,
                        CustomerCode,
                        Decimals,
                        UserIdentity,
                        Amount,
                        TransactionData});
            return ((System.Xml.XmlNode)(results[0]));
        }
        
        public void SetTransactionAsync(string BcVersion, string CustomerCode, decimal Decimals, string UserIdentity, decimal Amount, string[][] TransactionData) {
            this.SetTransactionAsync(BcVersion, CustomerCode, Decimals, UserIdentity, Amount, TransactionData, null);
        }
        
        public void SetTransactionAsync(string BcVersion, string CustomerCode, decimal Decimals, string UserIdentity, decimal Amount, string[][] TransactionData, object userState) {
            if ((this.SetTransactionOperationCompleted == null)) {
                this.SetTransactionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetTransactionOperationCompleted);
            }
            this.InvokeAsync("SetTransaction", new object[] {
                        BcVersion,
                        CustomerCode,
                        Decimals,
                        UserIdentity,
                        Amount,
                        TransactionData}, this.SetTransactionOperationCompleted, userState);
        }
        
        private void OnSetTransactionOperationCompleted(object arg) {
            if ((this.SetTransactionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetTransactionCompleted(this, new SetTransactionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
