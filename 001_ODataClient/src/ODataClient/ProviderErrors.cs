/*
 * Builds coded provider exceptions and the message text that goes into them. Factory methods turn
 * an error code into English text through GetDefaultMessage, or take the caller's text, and pass
 * it on to BuildApiException. BuildApiException creates the exception type, which prefixes its
 * message with the bracketed code and keeps that code through serialization. Localize swaps an
 * English message for its entry in the messages map when the language matches. The static instance
 * holding that map is what FormatMessage passes to the formatting helper.
 */
using System;

namespace ODataClient
{
    internal class ProviderErrors : LocalizedResourceBase
    {
        /// <summary>
        /// The messages map is keyed by the English message text and is filled once, by the
        /// constructor of each instance.
        /// </summary>
        private KeyedTypeMap<string, string> messages = null;
        
        public ProviderErrors()

        {
            // The keys are the English messages and are matched against the text passed to
            // Localize, so a key has to stay identical to the message it translates.
            messages = new KeyedTypeMap<string, string>();
            messages.u("More restrictions were provided than the requested schema ('{0}') supports.", "TBD");
            messages.u("The command could not be executed within the specified timeout.", "TBD");
            messages.u("The connection is already open.", "TBD");
            messages.u("Cannot execute a command on a closed connection.", "TBD");
            messages.u("You must specify a connection object before executing the command.", "TBD");
            messages.u("Cannot read a closed data reader.", "TBD");
            messages.u("Cannot access values on result set without calling Read() at least once.", "TBD");
            messages.u("Cannot read past the last record in the result set.", "TBD");
            messages.u("This method or property cannot be called on Null values.", "TBD");
            messages.u("The specified command cannot be executed when offline.", "TBD");
            messages.u("", "TBD");
            messages.u("A connection must be opened before it can be tested.", "TBD");
            messages.u("Invalid attempt to call NextResult when reader is closed.", "TBD");
            messages.u("The requested collection ({0}) is not defined.", "TBD");
            messages.u("The provider does not support bytes type now.", "TBD");
            messages.u("Invalid parameters.", "TBD");
        }

        /// <summary>
        /// This maps a numeric error code to its fixed English text. Any code not listed here takes
        /// the default branch, the same as 500, so it gets no descriptive text.
        /// </summary>
        private static string GetDefaultMessage(int code)
        {
            string message;
            
            switch (code)
            {
                case 101:
                {
                    message = "The command could not be executed within the specified timeout.";
                    break;
                }
                case 200:
                {
                    message = "The connection is already open.";
                    break;
                }
                case 201:
                {
                    message = "Cannot execute a command on a closed connection.";
                    break;
                }
                case 240:
                {
                    message = "You must specify a connection object before executing the command.";
                    break;
                }
                case 300:
                {
                    message = "Cannot read a closed data reader.";
                    break;
                }
                case 301:
                {
                    message = "Cannot access values on result set without calling Read() at least once.";
                    break;
                }
                case 302:
                {
                    message = "Cannot read past the last record in the result set.";
                    break;
                }
                case 401:
                {
                    message = "This method or property cannot be called on Null values.";
                    break;
                }
                case 450:
                {
                    message = "The specified command cannot be executed when offline.";
                    break;
                }
                case 500:
                {
                    message = "";
                    break;
                }
                default:
                {
                    message = "";
                    break;
                }
            }
            
            return message;
        }
        
        /// <summary>
        /// The code is always 500 and the message is copied from the inner exception, which is kept
        /// as the InnerException. A null inner fails with a NullReferenceException when its Message
        /// is read.
        /// </summary>
        public static Exception WrapAsApiException(Exception inner)
        {
            Exception result = new System.Data.CData.APIServer.APIServerException(500, inner.Message, inner);
            return result;
        }
        
        /// <summary>
        /// This returns the mapped text only when the language matches and the lookup gives a
        /// non-null value. In every other case the input message comes back unchanged.
        /// </summary>
        public override string Localize(string language, string message)
        {
            string text = message;
            string translated;
            string result;
            
            // The language must be non-null because Equals is called on it.
            if (language.Equals(Localization.B))
            {
                translated = messages.c(message);
                
                // A null lookup result keeps the original English text.
                if (translated != null)
                {
                    text = translated;
                }
            }
            
            result = text;
            return result;
        }
        
        /// <summary>
        /// This formats through the shared static instance, so the messages map built by its
        /// constructor is the one used.
        /// </summary>
        public static string FormatMessage(string format, params object[] args)
        {
            string result = Localization.K(instance, format, args);
            return result;
        }
        
        public static System.Data.Common.DbException CreateDbException(int code, string detail, params object[] args)
        {
            // The detail is appended after "--". The first extra argument becomes the inner
            // exception only if it is an Exception, and null or empty args give no inner
            // exception. For example, CreateDbException(301, "x", ex) gives "[301] Cannot access
            // values on result set without calling Read() at least once.--x" with ex as its inner
            // exception.
            System.Data.Common.DbException result = BuildApiException(code, GetDefaultMessage(code) + "--" + detail, args != null && args.Length > 0 ? args[0] as Exception : null);
            return result;
        }
        
        public static System.Data.CData.APIServer.APIServerException CreateCodeException(int code)
        {
            // CreateCodeException(200) gives the message "[200] The connection is already open."
            // with no inner exception.
            System.Data.CData.APIServer.APIServerException result = BuildApiException(code, GetDefaultMessage(code), null);
            return result;
        }
        
        public static System.Data.CData.APIServer.APIServerException CreateApiException(int code, string message)
        {
            System.Data.CData.APIServer.APIServerException result = BuildApiException(code, message, null);
            return result;
        }
        
        public static System.Data.CData.APIServer.APIServerException BuildApiException(int code, string message, Exception inner)
        {
            // Every factory in this class ends up here, so the bracketed code prefix is always
            // added by the exception's constructor.
            System.Data.CData.APIServer.APIServerException result = new System.Data.CData.APIServer.APIServerException(code, message, inner);
            return result;
        }
        
        /// <summary>
        /// This is a static initializer, so the messages map is built when the type is first used.
        /// </summary>
        private static ProviderErrors instance = new ProviderErrors();
    }
}

namespace System.Data.CData.APIServer
{
    using System.Data;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    
    [Serializable()]
    public class APIServerException : System.Data.Common.DbException
    {
        internal int code;
        /// <summary>
        /// Both public constructors format the message as "[code] message" before handing it to
        /// DbException.
        /// </summary>
        public APIServerException(int code, string message)
            : base("[" + code + "] " + message)
        {
            this.code = code;
        }
        
        public APIServerException(int code, string message, Exception innerException)
            : base("[" + code + "] " + message, innerException)
        {
            this.code = code;
        }
        
        protected APIServerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
            : base(info, ctxt)
        {
            // The key "code" must match the one written in GetObjectData, or deserialization fails
            // to find the value.
            code = (int)info.GetValue("code", typeof(int));
        }
        
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The code is stored before the base data so that a deserialized exception keeps its
            // numeric code as well as its message.
            info.AddValue("code", code);
            base.GetObjectData(info, context);
        }
    }
}
