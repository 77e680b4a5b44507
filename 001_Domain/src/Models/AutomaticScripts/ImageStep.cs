/*
 * Holds an immutable image step for an automatic script: a base64 image string, its image type and
 * an optional display duration. The constructor validates the image text and duration before
 * storing anything, so a failed check throws a DomainException and no instance is created. The
 * static properties expose the same 1 to 10 second limits and a 3 second default for callers.
 */
using Domain.Exceptions;
using Domain.Languages;
using Common;
using Common.Logging;

namespace Domain.Models.AutomaticScripts;

public record ImageStep
{
	#region Immutable Properties
	private const int DefaultDurationInSeconds = 3;
	private const int DurationMinInSeconds = 1;
	private const int DurationMaxInSeconds = 10;

	private readonly string _base64Image;
	private readonly ImageType _imageType;
	private readonly Maybe<TimeSpan> _duration;
	#endregion

	public ImageStep(string base64Image, ImageType imageType, Maybe<TimeSpan> duration)
	{
		Validate(base64Image, duration);

		_base64Image = base64Image;
		_imageType = imageType;
		_duration = duration ?? throw new ArgumentNullException(nameof(duration));
	}

	private void Validate(string base64Image, Maybe<TimeSpan> duration)
	{
		ValidateBase64Image(base64Image);
		ValidateDuration(duration);
	}
	private void ValidateBase64Image(string base64Image)
	{
		// Only emptiness and whitespace are checked; the text is not decoded, so a non-empty
		// string that is not valid base64 is accepted.
		if (string.IsNullOrWhiteSpace(base64Image))
		{
			Log.Critical("Invalid base64 image value for ImageStep. Value cannot be null, empty, or whitespace.");
			throw new DomainException(Resources.AutomaticScriptStepBase64ImageNullOrEmpty);
		}
	}
	private void ValidateDuration(Maybe<TimeSpan> duration)
	{
		TimeSpan min = TimeSpan.FromSeconds(DurationMinInSeconds);
		TimeSpan max = TimeSpan.FromSeconds(DurationMaxInSeconds);

		// An absent duration skips the range check; a present one must lie within 1 to 10 seconds
		// inclusive, so 500 ms or 11 s are logged and rejected.
		if (duration.HasValue)
			if (duration.Value < min || duration.Value > max)
			{
				Log.Critical($"Invalid duration value: {duration.Value} for {nameof(ImageStep)}. Value must be between {min} and {max}.");
				throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, duration.Value, min, max));
			}
	}

	#region Properties Encapsulation
	public string Base64Image { get => _base64Image; }
	public ImageType ImageType { get => _imageType; }
	public Maybe<TimeSpan> Duration { get => _duration; }
	#endregion

	#region Static Properties
	public static TimeSpan DurationMin { get => TimeSpan.FromSeconds(DurationMinInSeconds); }
	public static TimeSpan DurationMax { get => TimeSpan.FromSeconds(DurationMaxInSeconds); }
	/// <summary>
	/// A new Maybe holding 3 seconds is built on each read.
	/// </summary>
	public static Maybe<TimeSpan> DefaultDuration { get => Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DefaultDurationInSeconds)); }
	#endregion
}
