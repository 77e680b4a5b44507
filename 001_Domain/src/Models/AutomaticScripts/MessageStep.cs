/*
 * Holds an immutable message step: a text of 1 to 60 characters and an optional display duration
 * of 1 to 10 seconds, with a 3 second default offered through DefaultDuration. The constructor
 * runs the overloaded Validate methods, picked by argument type, before assigning the fields, so
 * invalid input throws and no instance is created.
 */
using Domain.Exceptions;
using Domain.Languages;
using Common;
using Common.Logging;

namespace Domain.Models.AutomaticScripts;

public record MessageStep
{
	#region Immutable Properties
	private const int DefaultDurationInSeconds = 3;
	private const int DurationMinInSeconds = 1;
	private const int DurationMaxInSeconds = 10;

	public const int MessageMinLength = 1;
	public const int MessageMaxLength = 60;

	private readonly string _message;
	private readonly Maybe<TimeSpan> _duration;
	#endregion

	public MessageStep(string message, Maybe<TimeSpan> duration)
	{
		Validate(message, duration);

		_message = message;
		_duration = duration;
	}

	private void Validate(string message, Maybe<TimeSpan> duration)
	{
		Validate(message);
		Validate(duration);
	}
	private void Validate(string message)
	{
		// A null message throws ArgumentNullException rather than DomainException; an empty string
		// passes this check and then fails the minimum length, while whitespace-only text is
		// accepted because only length is tested.
		ArgumentNullException.ThrowIfNull(message);

		if (message.Length < MessageMinLength)
			throw new DomainException(string.Format(Resources.AutomaticScriptStepMessageBelowMinLength, MessageMinLength));
		if (message.Length > MessageMaxLength)
			throw new DomainException(string.Format(Resources.AutomaticScriptStepMessageExceedsMaxLength, MessageMaxLength));
	}
	private void Validate(Maybe<TimeSpan> duration)
	{
		// A null duration is rejected up front; an empty Maybe is valid and skips the range check,
		// while a value such as 12 seconds is logged and rejected.
		ArgumentNullException.ThrowIfNull(duration);

		TimeSpan min = TimeSpan.FromSeconds(DurationMinInSeconds);
		TimeSpan max = TimeSpan.FromSeconds(DurationMaxInSeconds);

		if (duration.HasValue)
		{
			if (duration.Value < min || duration.Value > max)
			{
				Log.Critical($"Invalid duration value: {duration.Value} for {nameof(MessageStep)}. Value must be between {min} and {max}.");
				throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, duration.Value, min, max));
			}
		}
	}

	#region Properties Encapsulation
	public string Message { get => _message; }
	public Maybe<TimeSpan> Duration { get => _duration; }
	#endregion

	#region Static Properties
	public static TimeSpan DurationMin { get => TimeSpan.FromSeconds(DurationMinInSeconds); }
	public static TimeSpan DurationMax { get => TimeSpan.FromSeconds(DurationMaxInSeconds); }
	public static Maybe<TimeSpan> DefaultDuration { get => Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DefaultDurationInSeconds)); }
	#endregion
}
