/*
 * Holds the immutable settings of a tripod discharge test: a voltage and a maximum discharge time.
 * The constructor validates the time against an inclusive 0–9.9 s range before assigning. When the
 * time falls outside that range, it logs a critical entry and throws DomainException.
 * CreateWithDefaults supplies 60 V with 5 s, which passes that check.
 */
using System.Globalization;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
using Common.Logging;

namespace Domain.Models.SingleTests;

public record DischargeTripod
{
    private const DischargeVoltage DefaultDischargeVoltage = DischargeVoltage._60V;
    private const int DefaultMaximumDischargeTimeInSeconds = 5;

    /// <summary>
    /// Same bounds as the socket variant: 9.9 s is accepted, 9.95 s is rejected, and a negative
    /// TimeSpan fails the lower bound.
    /// </summary>
    private const double MaximumDischargeTimeMinInSeconds = 0;
    private const double MaximumDischargeTimeMaxInSeconds = 9.9;

    public DischargeTripod(DischargeVoltage dischargeVoltage, TimeSpan maximumDischargeTime)
    {
        Validate(maximumDischargeTime);
        DischargeVoltage = dischargeVoltage;
        MaximumDischargeTime = maximumDischargeTime;
    }

    private void Validate(TimeSpan maximumDischargeTime)
    {
        ValidateMaximumDischargeTimeWithinRange(maximumDischargeTime);
    }

    private void ValidateMaximumDischargeTimeWithinRange(TimeSpan maximumDischargeTime)
    {
        var minDischargeTime = TimeSpan.FromSeconds(MaximumDischargeTimeMinInSeconds);
        var maxDischargeTime = TimeSpan.FromSeconds(MaximumDischargeTimeMaxInSeconds);

        if (maximumDischargeTime < minDischargeTime || maximumDischargeTime > maxDischargeTime)
        {
            // Logs seconds as a number, whereas the exception message formats the TimeSpan values
            // with the current culture.
            Log.Critical($"Invalid maximum discharge time value: {maximumDischargeTime.TotalSeconds} for {nameof(DischargeTripod)}. Value must be between {minDischargeTime.TotalSeconds} and {maxDischargeTime.TotalSeconds}.");
            throw new DomainException(string.Format(
                CultureInfo.CurrentCulture,
                Resources.ValueMustBeBetweenMinAndMax,
                maximumDischargeTime,
                minDischargeTime,
                maxDischargeTime));
        }
    }

    /// <summary>
    /// Constant per type, independent of the constructor arguments.
    /// </summary>
    public SenseType SenseType => SenseType.Tripod;
    public DischargeVoltage DischargeVoltage { get; }
    public TimeSpan MaximumDischargeTime { get; }
    public TimeSpan MaximumDischargeTimeMin => TimeSpan.FromSeconds(MaximumDischargeTimeMinInSeconds);
    public TimeSpan MaximumDischargeTimeMax => TimeSpan.FromSeconds(MaximumDischargeTimeMaxInSeconds);

    public static DischargeTripod CreateWithDefaults()
    {
        return new DischargeTripod(
            dischargeVoltage: DefaultDischargeVoltage,
            maximumDischargeTime: TimeSpan.FromSeconds(DefaultMaximumDischargeTimeInSeconds));
    }
}
