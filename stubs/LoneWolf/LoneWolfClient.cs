// Stand-in for the LoneWolf.API.Client client and response types (namespace LoneWolf.API.Client.Common).
// The API URL names a local JSON file (a path, taken from the program's folder when relative, or a file: URI) that holds the transactions the service would return.
namespace LoneWolf.API.Client.Common
{
    public class LoneWolfClient
    {
        public LoneWolfClient(string apiUrl, string consumerKey, string secret)
        {
            ApiUrl = apiUrl;
        }

        public string ApiUrl { get; }

        internal string LocalFilePath =>
            Uri.TryCreate(ApiUrl, UriKind.Absolute, out var uri) ? (uri.IsFile ? uri.LocalPath : null) : ApiUrl == null ? null : Path.GetFullPath(ApiUrl, AppContext.BaseDirectory);
    }

    public class ApiError
    {
        public string Message { get; set; }
    }

    public class ApiResponse<T>
    {
        public bool Success { get; set; }
        public T Content { get; set; }
        public ApiError ErrorContent { get; set; }
    }
}
