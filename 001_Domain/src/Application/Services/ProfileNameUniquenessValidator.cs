/*
 * Wraps another profile service and adds one rule to saving: a profile whose name the profile
 * store reports as duplicated is refused with a DomainException before the wrapped service is
 * called. Reading and deleting go straight to the wrapped service.
 */
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services;

public class ProfileNameUniquenessValidator : IProfileService
{
    private readonly IProfileService? decorated;
    private readonly IProfileStore profileStore;
    
    public ProfileNameUniquenessValidator(IProfileService? decorated, IProfileStore profileStore)
    {
        this.decorated = decorated;
        this.profileStore = profileStore ?? throw new ArgumentNullException(nameof(profileStore));
    }

    public void Save(Profile profile, Device device)
    {
        // The check runs first, so a refused profile never reaches the wrapped service and nothing
        // is stored for it.
        if (profileStore.NameIsDuplicated(profile))
        {
            throw new DomainException(Resources.ErrorDuplicateProfileName);
        }
        
        decorated!.Save(profile, device);
    }

    public IEnumerable<Profile> GetAll(Device device)
    {
        return decorated!.GetAll(device);
    }

    public void Delete(Profile profile, Device device)
    {
        decorated!.Delete(profile, device);
    }
}
