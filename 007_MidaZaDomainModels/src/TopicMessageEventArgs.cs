/*
 * Wraps one received topic message. Id, session, dequeue count, payload, label and properties are
 * fixed at construction. Handlers report back through HandledMessage and MessageDestination. The
 * constructor fills DeadLetterReason from the "DeadLetterReason" property when present, and
 * FlagToDeadLetter later sets the destination to DeadLetter and overwrites that reason.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MidaZa.Domain.Models
{
	[ExcludeFromCodeCoverage]
	public sealed class TopicMessageEventArgs<TPayload>
	{
		#region Static Fields

		private const string _deadLetterReasonKey = "DeadLetterReason";

		#endregion Static Fields

		#region Public Properties

		public string DeadLetterReason { get; private set; }

		/// <summary>Gets the number of times the receiver has attempted to process this message.</summary>
		public int DequeueCount { get; }

		/// <summary>Gets the data of the event notification.</summary>
		public TPayload EventData { get; }

		/// <summary>
		/// Sets both fields together so a dead-lettered message carries its reason. Passing null
		/// replaces any reason read from the properties.
		/// </summary>
		public void FlagToDeadLetter(string reason)
		{
			this.MessageDestination = MessageDestination.DeadLetter;
			DeadLetterReason = reason;
		}

		public bool HandledMessage { get; set; }

		public string Id { get; }

		public MessageDestination MessageDestination
		{
			get; set;
		}

		public IReadOnlyDictionary<string, object> Properties { get; }

		public string SessionId { get; }

		// Gets the label of the message.
		public string SubjectLabel { get; }

		#endregion Public Properties

		#region Public Constructors

		public TopicMessageEventArgs(string id, TPayload data, string sessionId, int dequeueCount, IReadOnlyDictionary<string, object> properties, string subjectLabel)
		{
			this.Id = id;
			this.SessionId = sessionId;
			this.DequeueCount = dequeueCount;
			this.EventData = data;
			this.SubjectLabel = subjectLabel;
			this.Properties = properties;

			// Null properties or a missing key leave DeadLetterReason null. A present key with a
			// null value also yields null through ?.ToString().
			if (Properties is not null && Properties.TryGetValue(_deadLetterReasonKey, out var deadLetterReasonObj))
			{
				DeadLetterReason = deadLetterReasonObj?.ToString();
			}
		}

		#endregion Public Constructors
	}
}
