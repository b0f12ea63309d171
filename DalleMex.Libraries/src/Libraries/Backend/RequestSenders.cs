/*
 * A pool of request senders. GetSender returns the first idle one, or null when all are busy, and
 * the caller creates and adds a new sender then. Update ticks every sender, idle or not.
 */
using System.Collections.Generic;

namespace DalleMex.Libraries.Backend
{
    public class RequestSenders
    {
        private List<RequestSender> _requestSenders;

        public RequestSenders()
        {
            _requestSenders = new List<RequestSender>();
        }

        public RequestSender GetSender()
        {
            RequestSender requestSender = null;
            foreach (RequestSender sender in _requestSenders)
            {
                if (!sender.IsWorking())
                {
                    requestSender = sender;
                    break;
                }
            }

            return requestSender;
        }

        public void AddSender(RequestSender sender)
        {
            _requestSenders.Add(sender);
        }

        public void Update(float deltaTime)
        {
            foreach (RequestSender requestSender in _requestSenders)
            {
                requestSender.Update(deltaTime);
            }
        }

        public void Dispose()
        {
            foreach (RequestSender requestSender in _requestSenders)
            {
                requestSender.Dispose();
            }
            _requestSenders.Clear();
            // After Dispose the list is null, so any further call throws NullReferenceException.
            _requestSenders = null;
        }
    }
}
