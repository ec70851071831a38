/*
 * SOAP client proxy for a remote Get operation that takes a DateTime and returns a string, offered
 * both synchronously and in the Begin/End asynchronous form. The parameterless constructor sets a
 * fixed default endpoint; the other constructor takes the endpoint URL from the caller.
 */
using System;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Down {

    [System.Web.Services.WebServiceBindingAttribute(Name="GetFabuSoap", Namespace="http://tempuri.org/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetTongjiProxy : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public GetTongjiProxy() {
            this.Url = "http://localhost/projects/ThreeInOne/ThreeInOne/Down/GetSpeechService.asmx";
        }
        
        public GetTongjiProxy(String url)
		{
			this.Url=url;
		}
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Get", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Get(System.DateTime LastUpdate) {
            // LastUpdate is sent as the single wrapped argument. results[0] is the returned
            // string, and the cast throws if the response holds another type.
            object[] results = this.Invoke("Get", new object[] {
                        LastUpdate});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGet(System.DateTime LastUpdate, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Get", new object[] {
                        LastUpdate}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGet(System.IAsyncResult asyncResult) {
            // EndInvoke completes the call started by BeginGet and yields the same single-element
            // result array as the synchronous path.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
