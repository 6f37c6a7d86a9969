/*
 * Provides a SOAP 1.1 client for a remote service with two operations, UploadLevel and
 * DownloadLevel, each callable three ways: blocking, as a Begin/End pair over IAsyncResult, or as
 * an event-based Async call. Every path hands its arguments as an object array to the base
 * SoapHttpClientProtocol, which serializes the request and returns the reply parts as an object
 * array whose first element is cast to string. For the event-based path, the first Async call for
 * an operation stores a SendOrPostCallback. On completion the base class passes that callback an
 * InvokeCompletedEventArgs, which it wraps in an operation-specific args object and raises as the
 * matching event.
 */
namespace LightBreezeService {
/// <summary>
/// The binding name and namespace here match the RequestNamespace and ResponseNamespace used by
/// both operations below.
/// </summary>
[System.Web.Services.WebServiceBinding(Name="LightBreezeServiceHttpSoap11Endpoint", Namespace="http://pkg")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class LightBreezeService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    /// <summary>
    /// Stays null until the first UploadLevelAsync call creates it, and is reused by every later
    /// call.
    /// </summary>
    private System.Threading.SendOrPostCallback UploadLevelOperationCompleted;
    
    private System.Threading.SendOrPostCallback DownloadLevelOperationCompleted;
    
    /// <summary>
    /// Backing store for UploadLevelCompleted; it is changed only through the compare-exchange
    /// accessors and read when a call completes.
    /// </summary>
    private UploadLevelCompletedEventHandler uploadLevelCompleted;
    
    private DownloadLevelCompletedEventHandler downloadLevelCompleted;

    
    /// <summary>
    /// Sets the default endpoint; callers may assign a different Url before making any call.
    /// </summary>
    public LightBreezeService() {
        this.Url = "http://levels.example/services/LightBreezeService.LightBreezeServiceHttpSoap11Endpoint/";
    }

    
    public event UploadLevelCompletedEventHandler UploadLevelCompleted {
        add {
            // Delegates are immutable, so each pass combines the snapshot with the new handler
            // into a new delegate. CompareExchange installs it only if the field still holds that
            // snapshot; otherwise it returns the newer value and the loop retries, so concurrent
            // subscriptions are not lost.
            UploadLevelCompletedEventHandler UploadLevelCompletedCopy = uploadLevelCompleted;
            UploadLevelCompletedEventHandler Void;
            do {
                Void = UploadLevelCompletedCopy;
                UploadLevelCompletedCopy = System.Threading.Interlocked.CompareExchange(ref uploadLevelCompleted, ((UploadLevelCompletedEventHandler)(System.Delegate.Combine(Void, value))), UploadLevelCompletedCopy);
            }
            while ((UploadLevelCompletedCopy != Void));
        }
        remove {
            UploadLevelCompletedEventHandler UploadLevelCompletedCopy = uploadLevelCompleted;
            UploadLevelCompletedEventHandler Void;
            do {
                Void = UploadLevelCompletedCopy;
                // Same retry loop using Delegate.Remove: removing a handler that was never added
                // leaves the list as it is, and removing the last handler leaves the field null.
                UploadLevelCompletedCopy = System.Threading.Interlocked.CompareExchange(ref uploadLevelCompleted, ((UploadLevelCompletedEventHandler)(System.Delegate.Remove(Void, value))), UploadLevelCompletedCopy);
            }
            while ((UploadLevelCompletedCopy != Void));
        }
    }

    
    /// <summary>
    /// Mirrors UploadLevelCompleted, using the download backing field.
    /// </summary>
    public event DownloadLevelCompletedEventHandler DownloadLevelCompleted {
        add {
            DownloadLevelCompletedEventHandler DownloadLevelCompletedCopy = downloadLevelCompleted;
            DownloadLevelCompletedEventHandler Void;
            do {
                Void = DownloadLevelCompletedCopy;
                DownloadLevelCompletedCopy = System.Threading.Interlocked.CompareExchange(ref downloadLevelCompleted, ((DownloadLevelCompletedEventHandler)(System.Delegate.Combine(Void, value))), DownloadLevelCompletedCopy);
            }
            while ((DownloadLevelCompletedCopy != Void));
        }
        remove {
            DownloadLevelCompletedEventHandler DownloadLevelCompletedCopy = downloadLevelCompleted;
            DownloadLevelCompletedEventHandler Void;
            do {
                Void = DownloadLevelCompletedCopy;
                DownloadLevelCompletedCopy = System.Threading.Interlocked.CompareExchange(ref downloadLevelCompleted, ((DownloadLevelCompletedEventHandler)(System.Delegate.Remove(Void, value))), DownloadLevelCompletedCopy);
            }
            while ((DownloadLevelCompletedCopy != Void));
        }
    }

    /// <summary>
    /// Document/literal wrapped: the six parameters become child elements of one wrapper element,
    /// and a null argument is sent as a nil element rather than being left out.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:UploadLevel", RequestNamespace="http://pkg", ResponseNamespace="http://pkg", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public string UploadLevel([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string levelStringData, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string levelName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string levelCode, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string userGUID, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string userName, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] byte[] img) {
        // The array order must match the method's parameter order, because the base class maps the
        // values to the serialized parameters by position.
        object[] results = this.Invoke("UploadLevel", new object[] {
                    levelStringData,
                    levelName,
                    levelCode,
                    userGUID,
                    userName,
                    img});
        // Element 0 is the single "return" element, which may be null because it is declared
        // nullable.
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Returns at once; the result or any error is obtained only by passing the returned
    /// IAsyncResult to EndUploadLevel.
    /// </summary>
    public System.IAsyncResult BeginUploadLevel(string levelStringData, string levelName, string levelCode, string userGUID, string userName, byte[] img, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("UploadLevel", new object[] {
                    levelStringData,
                    levelName,
                    levelCode,
                    userGUID,
                    userName,
                    img}, callback, asyncState);
    }
    
    public string EndUploadLevel(System.IAsyncResult asyncResult) {
        // Waits if the call has not finished, and surfaces any failure as an exception here rather
        // than in BeginUploadLevel.
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// With a null userState, handlers cannot tell overlapping calls apart by state.
    /// </summary>
    public void UploadLevelAsync(string levelStringData, string levelName, string levelCode, string userGUID, string userName, byte[] img) {
        this.UploadLevelAsync(levelStringData, levelName, levelCode, userGUID, userName, img, null);
    }
    
    public void UploadLevelAsync(string levelStringData, string levelName, string levelCode, string userGUID, string userName, byte[] img, object userState) {
        if ((this.UploadLevelOperationCompleted == null)) {
            this.UploadLevelOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadLevelCompleted);
        }
        // The completion callback is posted through the synchronization context captured here, so
        // the event fires on that context, for example a UI thread.
        this.InvokeAsync("UploadLevel", new object[] {
                    levelStringData,
                    levelName,
                    levelCode,
                    userGUID,
                    userName,
                    img}, this.UploadLevelOperationCompleted, userState);
    }

    /// <summary>
    /// If no handler is subscribed when the call finishes, the reply is dropped without notice.
    /// </summary>
    private void OnUploadLevelCompleted(object arg) {
        if ((this.uploadLevelCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.uploadLevelCompleted(this, new UploadLevelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    /// <summary>
    /// Wrapped document/literal call with one nullable parameter, levelId.
    /// </summary>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:DownloadLevel", RequestNamespace="http://pkg", ResponseNamespace="http://pkg", ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped, Use=System.Web.Services.Description.SoapBindingUse.Literal)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public string DownloadLevel([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string levelId) {
        // Blocks until the reply arrives; element 0 holds the returned string.
        object[] results = this.Invoke("DownloadLevel", new object[] {
                    levelId});
        return ((string)(results[0]));
    }
    
    /// <summary>
    /// Pair with EndDownloadLevel to get the string or the failure.
    /// </summary>
    public System.IAsyncResult BeginDownloadLevel(string levelId, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("DownloadLevel", new object[] {
                    levelId}, callback, asyncState);
    }
    
    public string EndDownloadLevel(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    public void DownloadLevelAsync(string levelId) {
        this.DownloadLevelAsync(levelId, null);
    }
    
    public void DownloadLevelAsync(string levelId, object userState) {
        // Created once on first use, as in UploadLevelAsync.
        if ((this.DownloadLevelOperationCompleted == null)) {
            this.DownloadLevelOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadLevelCompleted);
        }
        this.InvokeAsync("DownloadLevel", new object[] {
                    levelId}, this.DownloadLevelOperationCompleted, userState);
    }

    /// <summary>
    /// Wraps the base-class completion data in DownloadLevelCompletedEventArgs only when a handler
    /// is subscribed.
    /// </summary>
    private void OnDownloadLevelCompleted(object arg) {
        if ((this.downloadLevelCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.downloadLevelCompleted(this, new DownloadLevelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
}

/// <summary>
/// Carries the raw reply array alongside the error, cancellation flag and user state held by the
/// base class; only code in this assembly can construct it.
/// </summary>
public class UploadLevelCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;

    internal UploadLevelCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }

    public string Result {
        get {
            // Throws if the call failed or was cancelled, so results[0] is read only after a
            // successful call.
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[0]));
        }
    }
}

/// <summary>
/// Download counterpart of UploadLevelCompletedEventArgs, with the same rule that Result throws
/// after a failure or cancellation.
/// </summary>
public class DownloadLevelCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
    private object[] results;

    internal DownloadLevelCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }

    public string Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[0]));
        }
    }
}

/// <summary>
/// Signature for UploadLevelCompleted handlers; sender is the proxy that made the call.
/// </summary>
public delegate void UploadLevelCompletedEventHandler(object sender, UploadLevelCompletedEventArgs args);

public delegate void DownloadLevelCompletedEventHandler(object sender, DownloadLevelCompletedEventArgs args);
}
