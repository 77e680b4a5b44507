/*
 * Exception for invalid input that carries only a message.
 */
namespace Presentation.ViewModel.Exceptions;

public class InvalidInputException(string message) : Exception(message);
