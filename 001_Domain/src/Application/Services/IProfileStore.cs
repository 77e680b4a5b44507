/*
 * Contract that answers whether a candidate profile's name clashes with another profile's name.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IProfileStore
{
    bool NameIsDuplicated(Profile candidate);
}
