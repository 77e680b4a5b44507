/*
 * Puts the operator mapper behind logging and exception translation: listing, saving and deleting
 * operators each make one mapper call. Any InfrastructureException is logged at critical level and
 * rethrown as a DomainException with a localized get, save or delete message. Other exceptions
 * pass through.
 */
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services;

public class OperatorService : IOperatorService
{
    private readonly IOperatorMapper operatorMapper;

    public OperatorService(IOperatorMapper operatorMapper)
    {
        this.operatorMapper = operatorMapper ?? throw new ArgumentNullException(nameof(operatorMapper));
    }

    public IEnumerable<Operator> GetAll()
    {
        try
        {
            Log.Debug("Getting all operators from operator mapper");
            var operators = operatorMapper.GetAll();
            // Counting walks the sequence inside the try block, so a mapper failure raised while
            // it is read is still translated.
            Log.Debug($"{operators.Count()} operator(s) were loaded");

            return operators;
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot get operators from OperatorMapper. Exception: {ex}");
            throw NewDomainException(Resources.ErrorGet, ex);
        }
    }

    public void Save(Operator @operator)
    {
        try
        {
            Log.Debug($"Trying to save operator '{@operator.Name}' using operator mapper...");
            operatorMapper.Save(@operator);
            Log.Information("Operator saved successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot save operator '{@operator.Name}'. Exception: {ex}");
            // The operator's name goes only to the log. The caller gets the generic localized save
            // text, with the mapper exception inside.
            throw NewDomainException(Resources.ErrorSave, ex);
        }
    }

    public void Delete(Operator @operator)
    {
        try
        {
            Log.Debug($"Deleting the operator '{@operator.Name}' using operator mapper...");
            operatorMapper.Delete(@operator);
            Log.Information("Operator deleted successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot delete operator. Exception: {ex}");
            throw NewDomainException(Resources.ErrorDelete, ex);
        }
    }

    /// <summary>
    /// Shared by the three operations so every translated error keeps its cause.
    /// </summary>
    private static DomainException NewDomainException(string message, InfrastructureException innerException)
    {
        return new DomainException(message, innerException);
    }
}
