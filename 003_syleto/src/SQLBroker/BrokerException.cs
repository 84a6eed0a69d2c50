namespace SQLBroker {
    internal class BrokerException : System.SystemException {
        
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
            // Stores the code under "code"; -1 means no coded inner error was given.
            info.AddValue("code", code);
        }
        
        /// <summary>
        /// Walks down the inner chain while each link is an ICodedError and returns the first
        /// ordinary exception, or null if the chain is empty or all coded.
        /// </summary>
        private static System.Exception SkipCodedErrors(System.Exception error) {
            while (error != null 
                        && error is ICodedError) {
                error = error.InnerException;
            }
            return error;
        }
        
        /// <summary>
        /// -1 stays when inner is null or not coded.
        /// </summary>
        private int code = -1;
        
        public BrokerException() {
        }
        
        /// <summary>
        /// Casting to Exception assumes every ICodedError is also an Exception; otherwise this cast
        /// throws.
        /// </summary>
        internal BrokerException(ICodedError error) : 
                this(error.GetMessage(), ((System.Exception)(error))) {
        }
        
        public BrokerException(string message, System.Exception inner) : 
                base(message, SkipCodedErrors(inner)) {
            bool notCoded = ((inner == null) 
                        || (!(inner is ICodedError)));
            // Only the outermost coded error supplies the code; deeper coded errors are skipped
            // unread.
            if (!notCoded) {
                code = ((ICodedError)(inner)).GetCode();
            }
        }
    }
    
    // A copy of BrokerException, token for token but for the name: the class is built once, as
    // BrokerException.
#if false
    internal class BrokerFaultException : System.SystemException {
        
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            base.GetObjectData(info, context);
            info.AddValue("code", code);
        }
        
        private static System.Exception SkipCodedErrors(System.Exception error) {
            while (error != null 
                        && error is ICodedError) {
                error = error.InnerException;
            }
            return error;
        }
        
        private int code = -1;
        
        public BrokerFaultException() {
        }
        
        /// <summary>
        /// Casting to Exception assumes every ICodedError is also an Exception.
        /// </summary>
        internal BrokerFaultException(ICodedError error) : 
                this(error.GetMessage(), ((System.Exception)(error))) {
        }
        
        public BrokerFaultException(string message, System.Exception inner) : 
                base(message, SkipCodedErrors(inner)) {
            bool notCoded = ((inner == null) 
                        || (!(inner is ICodedError)));
            if (!notCoded) {
                code = ((ICodedError)(inner)).GetCode();
            }
        }
    }
#endif
}
