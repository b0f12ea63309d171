
/*
 * Describes a data-loading request, with GET as the default method.
 */
namespace DalleMex.Libraries.Backend
{
    public class LoadRequestData : RequestData
    {
        public LoadRequestData(string url, RequestType requestType = RequestType.GET) : base(url)
        {
            RequestType = requestType;
        }
    }
}
