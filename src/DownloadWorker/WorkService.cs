/*
 * Client proxy for a SOAP service's Work operation, which takes no arguments and returns nothing.
 * The parameterless constructor reads the endpoint from the target_services app setting, while the
 * other takes it directly. Work blocks until the call completes, and BeginWork and EndWork split
 * the same call into an asynchronous pair that must be used together.
 */
namespace DownloadWorker {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WorkServiceSoap", Namespace="http://tempuri.org/")]
    public class WorkService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public WorkService() {
            // The setting is read once, at construction.
            this.Url = System.Configuration.ConfigurationSettings.AppSettings["target_services"];
        }

        /// <remarks/>
        public WorkService(string url) {
            this.Url = url;
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Work", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Work() {
            this.Invoke("Work", new object[0]);
        }

        /// <remarks/>
        public System.IAsyncResult BeginWork(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Work", new object[0], callback, asyncState);
        }

        /// <remarks/>
        public void EndWork(System.IAsyncResult asyncResult) {
            // Rethrows any fault from the call that BeginWork started.
            this.EndInvoke(asyncResult);
        }
    }
}
