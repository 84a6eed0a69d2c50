namespace ODataClient {
	/// <summary>
	/// What BatchResponseParser feeds a reader from an HTTP response: JX the charset and Jd the
	/// content type (from Content-Type), Jp the OData version (from OData-Version or
	/// DataServiceVersion), Je the body text; mT tells the reader has all it needs, mq ends the body.
	/// </summary>
	internal interface IAtomHandler {
		void JX(string charset);
		void Jd(string contentType);
		void Jp(string version);
		void Je(string text);
		bool mT();
		void mq();
	}
}
