namespace LorvaVex.wsRenmevikAuthenticator {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    [WebServiceBindingAttribute(Name="RenmevikSSOSoap", Namespace="http://tempuri.org/")]
    public partial class RenmevikSSO : SoapHttpClientProtocol {
        
        /// <remarks/>
        [SoapDocumentMethodAttribute("http://tempuri.org/GetUserDetails", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public UserType GetUserDetails(string sessionToken, int clientId) {
            object[] results = this.Invoke("GetUserDetails", new object[] {
                        sessionToken,
                        clientId});
            return ((UserType)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class UserType {
        
        /// <remarks/>
        public string EID { get; set; }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public delegate void GetUserDetailsCompletedEventHandler(object sender, GetUserDetailsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1055.0")]
    public partial class GetUserDetailsCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUserDetailsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public UserType Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((UserType)(this.results[0]));
            }
        }
    }
}
