/*
 * Copies user connection settings onto the lower-level connection parameter set, renaming keys and
 * setting only values that are not blank. For the SHAREPOINTONLINE scheme it also obtains an auth
 * cookie and attaches it to the connection. MapConnectionParameters does the copying.
 * GetSharePointCookie chooses between an explicit cookie, a cached cookie and a fresh one.
 * GetCookieState and GetCookieLifetime judge how fresh the cache is and compute expiry as whole
 * minutes since the Unix epoch.
 */
using System;
using System.Text;
namespace ODataClient {
	/// <summary>
	/// A static utility class that maps the connection settings onto the OData client properties.
	/// 
	/// </summary>
	internal class ConnectionSettingsMapper {

		public static bool UseSharePointCache = true;
		public static bool UseCookieCache = true;
		/// <summary>
		/// Settings keys under which the detected OData version, the cached cookie and its expiry
		/// values are read and written.
		/// </summary>
		public static string DetectedVersionKey = "_persist_detectedodataversion";
		public static string CookieKey = "_persist_cookie";
		public static string ExpiresInKey = "_persist_expiresin";
		public static string ExpiresKey = "_persist_expires";

		public static void MapConnectionParameters(OperationContext requestContext, ParameterSet connection, ConnectionCore settings) {
			
			connection.Set("UseHttpKeepAlive", "true");
			ConnectionHelper.CopyLocalProperties(connection, settings);

			string serviceUrlLowerCase = "";
			string user = "";
			string password = "";
			bool shouldUseSPOnlineAuthCookie = false;
			// The url is copied only when the connection has none yet. The connection keeps the
			// original casing, while the lowercase copy becomes the base URL for the cookie
			// request; it stays empty if the connection already had a url.
			if (!StringUtil.IsBlank(settings.GetString("Url")) && StringUtil.IsBlank(connection.GetString("url"))) {
				serviceUrlLowerCase = settings.GetString("Url");
				connection.Set("url", serviceUrlLowerCase);
				connection.Set("baseurl", serviceUrlLowerCase);
				serviceUrlLowerCase = serviceUrlLowerCase.ToLower();
			}

			if (!StringUtil.IsBlank(settings.GetString("Password"))) {
				password = settings.GetString("Password");
				connection.Set("password", password);
			}

			if (!StringUtil.IsBlank(settings.GetString("User"))) {
				user = settings.GetString("User");
				connection.Set("user", user);
			}
			if (!StringUtil.IsBlank(settings.GetString(""))) {
				string authScheme = settings.GetString("");
				// With this scheme the connection itself is set to no auth scheme, and the flag
				// makes the cookie block near the end fetch and attach a cookie instead.
				if (StringSlicer.Matches(authScheme, "SHAREPOINTONLINE")) {
					connection.Set("authscheme", "NONE");
					shouldUseSPOnlineAuthCookie = true;
				}
				else {
					connection.Set("authscheme", authScheme);
				}
			}

			if (!StringUtil.IsBlank(settings.GetString("UseIdUrl"))) {
				// The value is inverted: UseIdUrl "true" sets useprimarykeys to "False", and an
				// unparsable value falls back to false and so sets "True".
				connection.Set("useprimarykeys", (!StringUtil.ToBool(settings.GetString("UseIdUrl"), false)) + "");
			}
			if (!StringUtil.IsBlank(settings.GetString("KerbosSPN"))) {
				connection.Set("kerberosspn", settings.GetString("KerbosSPN"));
			}
			if (!StringUtil.IsBlank(settings.GetString("Charset"))) {
				connection.Set("charset", settings.GetString("Charset"));
			}
			if (!StringUtil.IsBlank(settings.GetString("DataFormat"))) {
				connection.Set("format", settings.GetString("DataFormat"));
			}

			// An explicit version other than AUTO, checked in any case, wins and is also stored as
			// the detected version. Otherwise a previously detected version is reused; otherwise
			// the connection is set to auto.
			if (!StringUtil.IsBlank(settings.GetString("ODataVersion")) && !settings.GetString("ODataVersion").ToUpper().Equals("AUTO")) {
				connection.Set("odataversion", settings.GetString("ODataVersion"));
				connection.Set("_persist_detectedodataversion", settings.GetString("ODataVersion"));
			}else if(!StringUtil.IsBlank(settings.GetString(ConnectionSettingsMapper.DetectedVersionKey))) {
				connection.Set("odataversion", settings.GetString(ConnectionSettingsMapper.DetectedVersionKey));
			}else {
				connection.Set("odataversion", "auto");
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthAccessToken"))) {
				connection.Set("OAuthAccessToken", settings.GetString("OAuthAccessToken"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthAccessTokenSecret"))) {
				connection.Set("OAuthAccessTokenSecret", settings.GetString("OAuthAccessTokenSecret"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthClientId"))) {
				connection.Set("OAuthClientID", settings.GetString("OAuthClientId"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthClientSecret"))) {
				connection.Set("OAuthClientSecret", settings.GetString("OAuthClientSecret"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthVersion"))) {
				connection.Set("version", settings.GetString("OAuthVersion"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthAuthorizationUrl"))) {
				connection.Set("OAuthAuthorizationUrl", settings.GetString("OAuthAuthorizationUrl"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthAccessTokenUrl"))) {
				connection.Set("OAuthAccessTokenUrl", settings.GetString("OAuthAccessTokenUrl"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthRequestTokenUrl"))) {
				connection.Set("OAuthRequestTokenUrl", settings.GetString("OAuthRequestTokenUrl"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthParams"))) {
				// Entries are comma-separated name=value pairs. An entry with no '=' or ending in
				// '=' throws. The split is at the first '=', so "scope=a=b" sets OAuthParam:scope
				// to "a=b".
				string[] oauthParams = StringUtil.Split(settings.GetString("OAuthParams"), ",");

				for (int i = 0; i < oauthParams.Length; i++) {
					if (oauthParams[i].IndexOf("=") == -1 || oauthParams[i].IndexOf("=") == oauthParams[i].Length - 1) {
						throw ResourceStrings.CreateError("Connection", "Invalid parameter. Use the syntax paramname=value.", new object[0]);
					}

					string oauthParamVal = oauthParams[i];
					string oauthParamName = StringSlicer.Slice(oauthParamVal, 0, oauthParams[i].IndexOf("="));
					string oauthValParam = StringSlicer.Slice(oauthParamVal, oauthParams[i].IndexOf("=") + 1, oauthParams[i].Length);
					connection.Set("OAuthParam:" + oauthParamName, oauthValParam);
				}
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthLaunchBrowserCmd"))) {
				connection.Set("launch_browser_cmd", settings.GetString("OAuthLaunchBrowserCmd"));
			}

			if (!StringUtil.IsBlank(settings.GetString("OAuthGrantType"))) {
				// The grant type is upper-cased, so "client_credentials" becomes
				// "CLIENT_CREDENTIALS".
				connection.Set("GrantType", settings.GetString("OAuthGrantType").ToUpper());
			}

			if (!StringUtil.IsBlank(settings.GetString("CallbackUrl"))) {
				connection.Set("CallbackUrl", settings.GetString("CallbackUrl"));
			}

			if (!StringUtil.IsBlank(settings.GetString("SortColumns"))) {
				connection.Set("sortcolumns", settings.GetString("SortColumns"));
			}

			if (!StringUtil.IsBlank(settings.GetString("UseEtags"))) {
				connection.Set("useetags", settings.GetString("UseEtags"));
			}

			if (!StringUtil.IsBlank(settings.GetString("CustomHeader"))) {
				// Splits at the first colon only, so "X-Key: a:b" gives name "X-Key" and value
				// "a:b". The value is trimmed but the name is not, and a header with no colon gets
				// an empty value.
				string[] customHeaderValues = settings.GetString("CustomHeader").Split(new char[] { ':' }, 2);
				connection.Set("header:name#", customHeaderValues[0]);
				connection.Set("header:value#", customHeaderValues.Length > 1 ? customHeaderValues[1].Trim() : "");
			}

			if (!StringUtil.IsBlank(settings.GetString("_sapcookie"))) {
				ConnectionHelper.AddSapCookie(settings.GetString("_sapcookie"), connection);
			}

			if (!StringUtil.IsBlank(settings.GetString("CollectionFormat"))) {
				connection.Set("collectionformat", settings.GetString("CollectionFormat"));
			}

			if (!StringUtil.IsBlank(settings.GetString("_odataserviceurl"))) {
				connection.Set("_odataserviceurl", settings.GetString("_odataserviceurl"));
			}

			if (!StringUtil.IsBlank(settings.GetString("_odatatablefeeddata"))) {
				connection.Set("_odatatablefeeddata", settings.GetString("_odatatablefeeddata"));
			}

			// This runs after url, user and password are captured above, because the cookie
			// request needs them. The cookie is split at its first '=', so "name=a=b" adds cookie
			// "name" with value "a=b". A blank cookie, or one without '=', is not added and
			// usesponlineauth stays unset.
			if (shouldUseSPOnlineAuthCookie) {
				string sharePointAuthCookie = GetSharePointCookie(user, password, serviceUrlLowerCase, settings, connection);
				if(!StringUtil.IsBlank(sharePointAuthCookie) && sharePointAuthCookie.IndexOf('=') > -1) {
					ConnectionHelper.AddCookie(connection, StringSlicer.Slice(sharePointAuthCookie, 0, sharePointAuthCookie.IndexOf('=')), StringSlicer.SliceFrom(sharePointAuthCookie, sharePointAuthCookie.IndexOf('=') + 1));
					connection.Set("usesponlineauth", "true");
				}
			}

			if (!StringUtil.IsBlank(settings.GetString("_userconnection"))) {
				connection.Set("connectionid", settings.GetString("_userconnection"));
			}

			if (!StringUtil.IsBlank(settings.GetString("SupportsExpand"))) {
				connection.Set("supportsexpand", settings.GetString("SupportsExpand"));
			}

			if (!StringUtil.IsBlank(settings.GetString("UseLowercaseForBearerToken"))) {
				connection.Set("UseLowerCaseForBearerToken", settings.GetString("UseLowercaseForBearerToken"));
			}

		}

		/// <summary>
		/// A blank user or password throws. An explicit authcookie setting is used as is. Otherwise
		/// a fresh cookie is fetched when the cached one is "old" and, if not blank, cached
		/// together with its expiry; when the cache is not old, the cached cookie is returned.
		/// </summary>
		public static string GetSharePointCookie(string user, string password, string baseUrl, ConnectionCore settings, ParameterSet connection) {
			if (StringUtil.IsBlank(user) || StringUtil.IsBlank(password)) {
				throw ResourceStrings.CreateError("Connection", "A user and password must be specified to use SharePoint Online Authentication.", new object[0]);
			}
			string cookieValue = "";
			
			if (!StringUtil.IsBlank(settings.GetString("authcookie"))) {
				cookieValue = settings.GetString("authcookie");
			}else{
				if(GetCookieState(settings).Equals("old")) {
					cookieValue = SharePointAuth.GetAuthCookie(user, password, baseUrl, connection);
					if (!StringUtil.IsBlank(cookieValue)) {
						settings.SetValue(ConnectionSettingsMapper.ExpiresInKey, GetCookieLifetime(settings) + "");
						settings.SetValue(ConnectionSettingsMapper.CookieKey, cookieValue);
					}
				}else {
					cookieValue = settings.GetString(ConnectionSettingsMapper.CookieKey);
				}
			}
			return cookieValue;
		}

		public static long GetCookieLifetime(ConnectionCore settings) {

			// The default lifetime is 1440 minutes, and a non-blank SPCookie setting overrides it.
			// The result is the expiry as whole minutes since the Unix epoch: the current epoch
			// minute count plus 1440, with the fraction dropped.
			int duration = 1440;
			if (!StringUtil.IsBlank(settings.GetString("SPCookie"))) {
				duration = settings.GetInt("SPCookie", duration);
			}
			DateTime dt = DateTime.UtcNow;
			dt = dt.AddMinutes(duration);
			long expiresTicks = dt.Ticks;
			dt = new DateTime(1970, 1, 1);
			long timeout = (long) TimeSpan.FromTicks(expiresTicks - dt.Ticks).TotalMinutes;
			return timeout;
		}

		/// <summary>
		/// A cookie counts as "new" only when both the expiry and the cookie are stored and the
		/// expiry lies more than 30 minutes ahead: an expiry of now+31 gives "new", while now+30
		/// gives "old". A stored expiry that is not a whole number makes long.Parse throw.
		/// </summary>
		public static string GetCookieState(ConnectionCore settings) {
			string isOldOrNew = "old";
			if (!StringUtil.IsBlank(settings.GetString(ConnectionSettingsMapper.ExpiresKey)) && !StringUtil.IsBlank(settings.GetString(ConnectionSettingsMapper.CookieKey))) {
				long expires = long.Parse(settings.GetString(ConnectionSettingsMapper.ExpiresKey)); //minutes
				long now = (long) TimeSpan.FromTicks(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks).TotalMinutes; //minutes
				if (expires - now <= 30L) {
					isOldOrNew = "old";
				}else {
					isOldOrNew = "new";
				}
			}
			return isOldOrNew;
		}
	}
}
