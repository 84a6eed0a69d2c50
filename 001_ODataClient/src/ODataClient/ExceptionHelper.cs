using System;

namespace ODataClient {
	internal class ExceptionHelper {
		public static string N(Exception error) {
			return error == null ? "" : error.Message;
		}

		public static string GetMessage(Exception error) {
			return N(error);
		}
	}
}
