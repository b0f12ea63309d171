/*
 * Response whose Data holds the envelopes, each resolved to its mapped subtype.
 */
namespace DalleMex.Libraries.Backend
{
    public class LoadResponseData : ResponseData
    {
        public InitialDataEnvelope[] Data { get; set; }
    }
}
