/*
 * Wraps one measurement outcome of any kind in shared metadata: type, status, time, name,
 * description, an optional single-test type, and the underlying result object. The generic
 * record's factories copy those fields from a single-test, visual-inspection or automatic-script
 * result and keep the original as Result. GetResult<T> hands that result back after a runtime type
 * check.
 */
using Domain.Models.History.SingleTestResults;
using Domain.Models.History.VisualInspections;
using Domain.Models.SingleTests;
using Domain.Languages;

namespace Domain.Models.History;

public abstract record MeasureResult {

    private readonly MeasureType type;
    private readonly MeasureStatus status;
    private readonly DateTime executedAt;
    private readonly string name;
    private readonly string description;
    /// <summary>
    /// Only FromSingleTest fills this, and the other factories leave it null.
    /// </summary>
    private readonly SingleTestType? singleTestType;
    private readonly object result;

    public MeasureType Type
    {
        get => type;
        init => type = value;
    }
    public MeasureStatus Status
    {
        get => status;
        init => status = value;
    }
    public DateTime ExecutedAt
    {
        get => executedAt;
        init => executedAt = value;
    }
    public string Name
    {
        get => name;
        init => name = value;
    }
    public string Description
    {
        get => description;
        init => description = value;
    }
    public SingleTestType? SingleTestType
    {
        get => singleTestType;
        init => singleTestType = value;
    }
    protected object Result
    {
        get => result;
        init => result = value;
    }

    public T GetResult<T>()
    {
        var result = this.Result;
        // The is-pattern accepts T or any type derived from it, so a result built from a subtype
        // of SingleTestResult can be read back as SingleTestResult. A null Result never matches
        // and also ends in the exception below.
        if (result is T castedResult)
            return castedResult;
        throw new InvalidOperationException(string.Format(Resources.ResultCannotBeCastTo, typeof(T)));
    }
}

public record MeasureResult<TResult>: MeasureResult
{
    /// <summary>
    /// These factories declare their own type parameters, so the class argument TResult has no
    /// effect on what they return, though callers still have to supply one to name the class.
    /// </summary>
    public static MeasureResult<TSingleTest> FromSingleTest<TSingleTest>(TSingleTest result)
        where TSingleTest : SingleTestResult
        => FromResult(result,
            name: result.Name,
            type: MeasureType.SingleTest,
            status: result.Status,
            executedAt: result.ExecutedAt,
            description: result.Description,
            singleTestType: result.SingleTestType);

    public static MeasureResult<TVisualInspection> FromVisualInspection<TVisualInspection>(TVisualInspection result)
        where TVisualInspection : VisualInspectionResult
        => FromResult(result,
            name: result.Name,
            type: MeasureType.VisualInspection,
            status: result.Status,
            executedAt: result.ExecutedAt,
            description: result.Description);

    /// <summary>
    /// The status copied here is the dominant status that AutomaticScriptResult computed from its
    /// own measure results.
    /// </summary>
    public static MeasureResult<TAutomaticScript> FromAutomaticScript<TAutomaticScript>(TAutomaticScript result)
        where TAutomaticScript : AutomaticScriptResult
        => FromResult(result,
            name: result.Name,
            type: MeasureType.AutomaticScript,
            status: result.Status,
            executedAt:  result.ExecutedAt,
            description: result.Description);

    /// <summary>
    /// Common builder for the three factories, and singleTestType stays null unless a caller passes
    /// it.
    /// </summary>
    private static MeasureResult<T> FromResult<T>(T result,
        string name,
        MeasureType type,
        MeasureStatus status,
        DateTime executedAt,
        string description,
        SingleTestType? singleTestType = default)
        => new()
        {
            Name = name,
            Type = type,
            Status = status,
            ExecutedAt = executedAt,
            Description = description,
            SingleTestType = singleTestType,
            Result = result
        };
}
