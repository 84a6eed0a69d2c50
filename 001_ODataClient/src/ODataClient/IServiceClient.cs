namespace ODataClient {
	internal interface IServiceClient {
	}
}
