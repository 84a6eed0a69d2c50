using System;

namespace syleto {
	/// <summary>
	/// Receives the events of an SSH client (iGX). r is asked about the server's host key: set
	/// accepted[0] to trust it.
	/// </summary>
	interface iGA {
		void Yn(int code, string message);
		void rn(string name, int code, string message);
		void YB(int code, string message);
		void Yh(int code, string message);
		void q(string name, int first, int second, int third, int fourth, int fifth, int sixth, int seventh, bool[] result);
		void nk(string message);
		void Ye(string name, byte[] data);
		void nn(string message);
		void nB(string message);
		void q(string name, string first, string second, int code, string third, int number, bool[] result);
		void nh(string message);
		void wk(string name, string text, byte[] data, bool[] result);
		void rB(string name, string text, byte[] data);
		void ne(string[] messages);
		void wc(string name, string first, string second, string[] values, bool flag);
		void r(byte[] hostKey, string fingerprint, string first, string second, string third, string fourth, bool[] accepted);
		void nZ(string message);
	}
}
