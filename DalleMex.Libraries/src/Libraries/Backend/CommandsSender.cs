/*
 * Batches commands into a numbered collection and posts it through one request sender. A batch is
 * sent on Update only when the sender is idle and the batch is full, has waited long enough, or
 * was flagged to go at once. Responses become a CommandResponseData raised on
 * ResponseReceivedEvent. Init must run before Update sends anything.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    public class CommandsSender
    {
        #region events

        public event EventHandler<CommandsResponseReceivedEventArgs> ResponseReceivedEvent;

        #endregion


        #region fields

        private bool _initialized;
        private bool _stopped;
        private string _authenticationToken;
        private string _playerId;
        private string _serverUrl;

        private readonly BackendTime _backendTime;
        private readonly RequestSender _requestSender;
        private readonly CommandCollection _commandCollection;

        /// <summary>
        /// Kept after a failed response and cleared on a 200.
        /// </summary>
        private CommandRequestData _lastRequestData;

        private int _collectionSize;
        private float _secondsToSend;
        /// <summary>
        /// Seconds a non-empty batch may wait before it is sent.
        /// </summary>
        private float _autoSendSeconds;
        private readonly IJsonParser _jsonParser;

        /// <summary>
        /// Id of the collection flagged to go at once; 0 means none, because collection ids start
        /// at 1.
        /// </summary>
        private int _sendAsapCollectionId;

        #endregion



        #region setup

        public CommandsSender(IRequestFactory requestFactory, IJsonParser jsonParser, BackendTime backendTime)
        {
            _jsonParser = jsonParser;
            // These refresh and retry values apply until Init replaces them.
            _requestSender = new RequestSender(requestFactory, 10f, 6);
            _commandCollection = new CommandCollection
                                 {
                                     Id = 1,
                                     Time = DateTime.UtcNow
                                 };
            _secondsToSend = 0f;
            _backendTime = backendTime;
            _sendAsapCollectionId = 0;
        }

        public void Init(string serverUrl, string playerId, string authenticationToken, int collectionSize, float autoSendSeconds, float refreshTimeSeconds, int numberOfRetry)
        {
            _requestSender.Init(refreshTimeSeconds, numberOfRetry);
            _serverUrl = serverUrl;
            _playerId = playerId;
            _authenticationToken = authenticationToken;
            _collectionSize = collectionSize;
            _autoSendSeconds = autoSendSeconds;
            _initialized = true;
        }

        #endregion



        #region updates

        /// <summary>
        /// Time accumulates only on frames where the sender is idle and commands are waiting. For
        /// example, with a size of 10 and 5 seconds, three commands go out after 5 such seconds,
        /// while a tenth command triggers a send on the next idle frame.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (_stopped)
            {
                return;
            }

            if (!_initialized)
            {
                return;
            }

            if (_requestSender != null)
            {
                _requestSender.Update(deltaTime);
                if (!_requestSender.IsWorking())
                {
                    if (_commandCollection.Commands.Count > 0)
                    {
                        _secondsToSend += deltaTime;
                        if (_commandCollection.Commands.Count >= _collectionSize || _secondsToSend >= _autoSendSeconds || _commandCollection.Id == _sendAsapCollectionId)
                        {
                            // Clearing the flag here stops a later batch from inheriting it.
                            if (_commandCollection.Id == _sendAsapCollectionId)
                            {
                                _sendAsapCollectionId = 0;
                            }
                            _secondsToSend = 0f;
                            SendRequest();
                        }
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Commands may be added before Init or after Stop; they are sent only by Update.
        /// </summary>
        public void AddCommand(CommandData command, bool sendAsap = false)
        {
            _commandCollection.Commands.Add(command);

            if (sendAsap)
            {
                _sendAsapCollectionId = _commandCollection.Id;
            }
        }

        private void SendRequest()
        {
            _lastRequestData = new CommandRequestData(_serverUrl, _jsonParser);
            _lastRequestData.AddAuthorizeHeaders(_authenticationToken, _playerId);
            _commandCollection.Time = _backendTime.GetTime();
            // The request is populated before the commands are cleared, so it holds this batch.
            // The id then increments, so the next batch gets a new number and the old flag no
            // longer matches it.
            _lastRequestData.Populate(_commandCollection);

            _commandCollection.Commands.Clear();
            _commandCollection.Id++;

            _requestSender.SendRequest(_lastRequestData, OnRequestRespondedHandler);
        }

        private void OnRequestRespondedHandler(object sender, RequestRespondedEventArgs e)
        {
            CommandResponseData commandResponseData;
            // A 200 whose body fails to parse is still reported as Success false, with the
            // exception message.
            if (e.ResponseCode == 200) //SUCCESS
            {
                _lastRequestData = null;
                try
                {
                    commandResponseData = _jsonParser.DeserializeObject<CommandResponseData>(e.ResponseData);
                }
                catch (Exception exception)
                {
                    commandResponseData = new CommandResponseData
                                          {
                                              Success = false,
                                              Error = new ErrorData
                                                      {
                                                          ErrorMessage = exception.Message,
                                                          Message = exception.Message
                                                      }
                                          };
                }
            }
            else //FAILED
            {
                // Any other code becomes a failure that carries the transport error and the code.
                var error = new ErrorData
                            {
                                ErrorMessage = e.Error,
                                Message = e.Error,
                                Code = e.ResponseCode
                            };

                commandResponseData = new CommandResponseData
                                      {
                                          Success = false,
                                          Error = error
                                      };
            }

            if (ResponseReceivedEvent == null)
            {
                return;
            }

            // The raw body is passed along with the parsed response.
            ResponseReceivedEvent(this, new CommandsResponseReceivedEventArgs
                                        {
                                            Response = commandResponseData,
                                            ResponseData = e.ResponseData
                                        });
        }

        /// <summary>
        /// Removes every subscriber; the request sender is not disposed and keeps running if Update
        /// is still called.
        /// </summary>
        public void Dispose()
        {
            if (ResponseReceivedEvent != null)
            {
                foreach (EventHandler<CommandsResponseReceivedEventArgs> d in ResponseReceivedEvent.GetInvocationList())
                {
                    ResponseReceivedEvent -= d;
                }
            }
        }

        public bool IsCommandsCollectionEmpty()
        {
            return _commandCollection.Commands.Count == 0;
        }

        public void Stop()
        {
            // Once stopped, Update returns at once and there is no way to restart it.
            _stopped = true;
        }
    }
}
