using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ODataClient {
	/// <summary>
	/// The HTTP client of the service (on the framework's HttpWebRequest). The request is built with
	/// W (URL), s (header), i() (the header list), R (content type), O (cookie), i (body), then sent
	/// with E (GET), F (any method), L (DELETE) or s(url) (POST). The response is kept: M its text, u
	/// its bytes, j its headers, V its status line, N its content type; a sink set with t gets the
	/// headers and the body as they arrive, and may stop the reading with x. A status of 400 or more
	/// throws, with the error message the body carries at the paths the inputs name.
	/// </summary>
	internal class BatchReader {
		private static Dictionary<string, CookieContainer> connectionCookies = new Dictionary<string, CookieContainer>();

		private ParameterSet inputs;
		private string url = "";
		private string body = null;
		private string contentType = "";
		private NameValueList requestHeaders = new NameValueList();
		private CookieContainer cookies;
		private IParserCallbacks sink = null;
		private bool interrupted = false;
		private bool busy = false;
		private byte[] responseBody = new byte[0];
		private NameValueList responseHeaders = new NameValueList();
		private string statusLine = "";
		private string responseContentType = "";

		public BatchReader(ParameterSet inputs, string connectionId) {
			this.inputs = inputs;
			if (connectionId == null) {
				cookies = new CookieContainer();
			} else {
				lock (connectionCookies) {
					if (!connectionCookies.TryGetValue(connectionId, out cookies)) {
						cookies = new CookieContainer();
						connectionCookies[connectionId] = cookies;
					}
				}
			}
		}

		public void s(string name, string value) {
			requestHeaders.E(name, value);
		}

		public NameValueList i() {
			return requestHeaders;
		}

		public void R(string type) {
			contentType = type;
		}

		public void R() {
			cookies = new CookieContainer();
		}

		public void O(string name, string value) {
			cookies.Add(new Uri(url), new Cookie(name, value));
		}

		public void W(string address) {
			url = address;
		}

		public void i(string data) {
			body = data;
		}

		public void t(IParserCallbacks callbacks) {
			sink = callbacks;
		}

		public void x() {
			interrupted = true;
		}

		public void E() {
			Send("GET");
		}

		public void F(string method) {
			Send(method);
		}

		public void L(string address) {
			url = address;
			Send("DELETE");
		}

		public void s(string address) {
			url = address;
			Send("POST");
		}

		public string M() {
			return Encoding.UTF8.GetString(responseBody);
		}

		public byte[] u() {
			return responseBody;
		}

		public NameValueList j() {
			return responseHeaders;
		}

		public string V() {
			return statusLine;
		}

		public string N() {
			return responseContentType;
		}

		public bool D() {
			return !busy;
		}

		public void G() {
			busy = false;
			interrupted = false;
		}

		private void Send(string method) {
			busy = true;
			interrupted = false;
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = method;
			request.CookieContainer = cookies;
			request.KeepAlive = StringUtil.UC(inputs.Get("UseHttpKeepAlive"), true);
			int timeout = StringUtil.F(inputs.Get("timeout"), 60);
			request.Timeout = timeout > 0 ? timeout * 1000 : System.Threading.Timeout.Infinite;
			request.ReadWriteTimeout = request.Timeout;
			FieldEnumerator names = requestHeaders.W();
			while (names.JS()) {
				string name = (string)names.JK();
				string value = (string)requestHeaders.rp(name);
				if (StringUtil.UK(name, "accept")) {
					request.Accept = value;
				} else if (StringUtil.UK(name, "content-type")) {
					contentType = value;
				} else {
					request.Headers[name] = value;
				}
			}
			if (StringUtil.UV(request.Headers["Authorization"]) && !StringUtil.UV(inputs.Get("user"))) {
				string credentials = inputs.Get("user") + ":" + inputs.Get("password");
				request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
			}
			if (!StringUtil.UV(contentType)) {
				request.ContentType = contentType;
			}
			if (body != null && !method.Equals("GET")) {
				byte[] data = Encoding.UTF8.GetBytes(body);
				request.ContentLength = data.Length;
				using (Stream stream = request.GetRequestStream()) {
					stream.Write(data, 0, data.Length);
				}
			}
			HttpWebResponse response;
			try {
				response = (HttpWebResponse)request.GetResponse();
			} catch (WebException ex) {
				response = ex.Response as HttpWebResponse;
				if (response == null) {
					throw;
				}
			}
			using (response) {
				statusLine = "HTTP/" + response.ProtocolVersion + " " + (int)response.StatusCode + " " + response.StatusDescription;
				responseContentType = response.ContentType ?? "";
				responseHeaders = new NameValueList();
				foreach (string name in response.Headers.AllKeys) {
					responseHeaders.E(name.ToLowerInvariant(), response.Headers[name]);
				}
				MemoryStream content = new MemoryStream();
				using (Stream stream = response.GetResponseStream()) {
					stream.CopyTo(content);
				}
				responseBody = content.ToArray();
				if ((int)response.StatusCode >= 400) {
					string error = ErrorMessageParser.m(M(), responseContentType, "", "", inputs.Get("errormessagepaths"), inputs.Get("errorcodepaths"), null);
					throw new ODataException(((int)response.StatusCode).ToString(), StringUtil.UV(error) ? statusLine : error);
				}
				if (sink != null) {
					foreach (string name in response.Headers.AllKeys) {
						sink.ProcessHeader(name, response.Headers[name]);
					}
					if (!interrupted && responseBody.Length > 0) {
						sink.ProcessBody(1, 0, responseBody.Length, responseBody);
					}
					if (!interrupted) {
						sink.CompleteBatchPart(1);
					}
				}
			}
		}
	}
}
