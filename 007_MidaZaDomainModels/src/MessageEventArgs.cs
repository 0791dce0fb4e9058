using System.Collections.Generic;

namespace MidaZa.Domain.Models
{
    /// <summary>
    /// Provides arguments to message event handler.
    /// </summary>
    /// <typeparam name="TPayload">The payload type.</typeparam>
    public sealed class MessageEventArgs<TPayload>
    {
        /// <summary>
        /// Property key under which the queue infrastructure stores the dead-letter reason.
        /// </summary>
        private const string _deadLetterReasonKey = "DeadLetterReason";

        /// <summary>
        /// Gets reason to dead letter error source.
        /// </summary>
        /// <value>The reason in a string.</value>
        public string DeadLetterReason { get; private set; }

        /// <summary>
        /// Gets number of times that the inbound message has been processed without having been deleted from the queue.
        /// </summary>
        /// <value>The number in an int.</value>
        public int DequeueCount { get; }

        /// <summary>
        /// Gets the data associated with the operation.
        /// </summary>
        /// <value>The seriealized object related with the event.</value>
        public TPayload EventData { get; }

        /// <summary>
        /// Sets the destination and the reason together so that a dead-lettered message always
        /// carries its cause.
        /// </summary>
        public void FlagToDeadLetter(string reason)
        {
            MessageDestination = MessageDestination.DeadLetter;
            DeadLetterReason = reason;
        }

        /// <summary>
        /// Gets an unique value to identify the event.
        /// </summary>
        /// <value>The unique id in a string.</value>
        public string Id { get; }

        /// <summary>
        /// Gets or sets the message destination.
        /// </summary>
        /// <value>
        /// The message destination.
        /// </value>
        public MessageDestination MessageDestination { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageEventArgs"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="data">The data.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="dequeueCount">The dequeue count.</param>
        /// <param name="properties">The properties.</param>
        public MessageEventArgs(string id, TPayload data, string sessionId, int dequeueCount, IReadOnlyDictionary<string, object> properties)
        {
            Id = id;
            EventData = data;
            SessionId = sessionId;
            DequeueCount = dequeueCount;
            Properties = properties;

            // DeadLetterReason is taken from the properties only when the key exists; a null value
            // stays null, and a null dictionary is tolerated.
            object deadLetterReason;

            if (Properties != null && Properties.TryGetValue(_deadLetterReasonKey, out deadLetterReason))
            {
                DeadLetterReason = deadLetterReason?.ToString();
            }
        }

        /// <summary>
        /// Gets a user-defined value.
        /// </summary>
        /// <value>
        /// The user-defined value.
        /// </value>
        public IReadOnlyDictionary<string, object> Properties { get; }

        /// <summary>
        /// Gets the session identifier.
        /// </summary>
        /// <value>
        /// The session identifier.
        /// </value>
        public string SessionId { get; }
    }
}
