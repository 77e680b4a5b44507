/*
 * Exception for invalid input that carries a message and the single test type it concerns.
 */
using Domain.Models.SingleTests;

namespace Presentation.ViewModel.Exceptions;

public class InvalidSingleTestTypeInputException(string message, SingleTestType singleTestType) : Exception(message)
{
    public SingleTestType SingleTestType { get; } = singleTestType;
}
