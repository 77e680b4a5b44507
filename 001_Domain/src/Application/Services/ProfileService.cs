/*
 * Lists, saves and deletes a device's profiles through the profile mapper, logging each step. An
 * InfrastructureException from the mapper is logged as critical and rethrown as a DomainException.
 * Its message is the localized resource that matches the operation (get, save or delete), and the
 * original exception becomes the inner exception. Other exceptions are not caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services
{
    public class ProfileService : IProfileService
    {
        private readonly IProfileMapper profileMapper;

        public ProfileService(IProfileMapper profileMapper)
        {
            // A null mapper is rejected here, so every later call can use the field without a null
            // check.
            this.profileMapper = profileMapper ?? throw new ArgumentNullException(nameof(profileMapper));
        }

        public IEnumerable<Profile> GetAll(Device device)
        {
            try
            {
                Log.Debug("Getting all profiles from profile mapper");

                var result = profileMapper.FindByDevice(device);

                // Count() enumerates the result once here, and the caller enumerates it again.
                Log.Debug($"{result.Count()} profile(s) were loaded");

                return result;
            }
            catch (InfrastructureException e)
            {
                Log.Critical("Cannot get profiles from ProfileMapper. Exception: " + e);

                throw NewDomainException(Resources.ErrorGet, e);
            }
        }

        public void Save(Profile profile, Device device)
        {
            try
            {
                // Reads profile.Name and device.ModelName. A null profile or device therefore
                // throws NullReferenceException, which the InfrastructureException handler does
                // not catch.
                Log.Debug(
                    $"Trying to save profile '{profile.Name}' for device '{device.ModelName}' using profile mapper...");
                profileMapper.Save(profile, device);
                Log.Information("Profile saved successfully");
            }
            catch (InfrastructureException e)
            {
                // The catch block also reads profile.Name.
                Log.Critical($"Cannot save profile '{profile.Name}'. Exception: {e}");

                throw NewDomainException(Resources.ErrorSave, e);
            }
        }

        public void Delete(Profile profile, Device device)
        {
            try
            {
                // Interpolates the profile object itself, so its ToString output appears in the
                // log, not its Name.
                Log.Debug(
                    $"Deleting the profile '{profile}' for device '{device.ModelName}' using profile mapper...");
                profileMapper.Delete(profile, device);
                Log.Information("Profile deleted successfully");
            }
            catch (InfrastructureException e)
            {
                // The message leaves out the profile, unlike the save failure message.
                Log.Critical($"Cannot delete profile. Exception: {e}");

                throw NewDomainException(Resources.ErrorDelete, e);
            }
        }

        private static DomainException NewDomainException(string message, InfrastructureException innerException)
        {
            return new DomainException(message, innerException);
        }
    }
}
