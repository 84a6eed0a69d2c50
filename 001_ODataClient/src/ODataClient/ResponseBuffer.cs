using System.IO;
using System.Text;

namespace ODataClient {
	/// <summary>
	/// Gathers the bytes of a response body: W adds a block, Q takes the UTF-8 text of the whole
	/// characters gathered so far (a character split between blocks waits for the next one), F gives
	/// the bytes and H cuts them to a length.
	/// </summary>
	internal class ResponseBuffer {
		private MemoryStream data = new MemoryStream();
		private Decoder decoder = Encoding.UTF8.GetDecoder();

		public void W(byte[] block) {
			data.Write(block, 0, block.Length);
		}

		public string Q() {
			byte[] bytes = data.ToArray();
			char[] chars = new char[decoder.GetCharCount(bytes, 0, bytes.Length)];
			int count = decoder.GetChars(bytes, 0, bytes.Length, chars, 0);
			data.SetLength(0);
			return new string(chars, 0, count);
		}

		public byte[] F() {
			return data.ToArray();
		}

		public void H(int length) {
			data.SetLength(length);
		}
	}
}
