/*
 * AutomaticScript holds a named, described script, its result-handling flags and its ordered
 * steps. Both constructors validate the name, description and steps before assigning anything. The
 * Id-taking constructor reuses the other one and then overwrites its generated Id. Equality and
 * hashing rest only on Id, and ToString returns Name.
 */
using Domain.Exceptions;
using Domain.Languages;
using System;
using System.Collections.Generic;

namespace Domain.Models.AutomaticScripts
{
    public class AutomaticScript
    {
        public const int NameMaxLength = 40;
        public const int DescriptionMaxLength = 250;

        /// <summary>
        /// The ID of the script.
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// The name of the script.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A description of the script.
        /// </summary>
        public string Description { get; set; }

        public bool AutoSaveResults { get; set; }

        public bool AutoPrintResults { get; set; }

        public string? LowLevelFilePath { get; set; }

        /// <summary>
        /// An ordered enumerable of steps for the script.
        /// </summary>
        public IEnumerable<AutomaticScriptStep> Steps { get; set; }

        public AutomaticScript(string name, string description, IEnumerable<AutomaticScriptStep> steps)
        {
            // Validation runs before any assignment, so invalid input throws before the object is
            // built.
            Validate(name, description, steps);

            Id = Guid.NewGuid();
            Name = name;
            Description = description;
            Steps = steps;
        }

        /// <summary>
        /// The chained constructor runs first, validating and assigning a new Guid; this body then
        /// replaces that Guid with the supplied id.
        /// </summary>
        public AutomaticScript(Guid id, string name, string description, IEnumerable<AutomaticScriptStep> steps) : this(name, description, steps)
        {
            Id = id;
        }

        private void Validate(string name, string description, IEnumerable<AutomaticScriptStep> steps)
        {
            ValidateName(name);
            ValidateDescription(description);
            ValidateSteps(steps);
        }

        private void ValidateName(string name)
        {
            ArgumentNullException.ThrowIfNull(name, nameof(name));

            // The limit is inclusive: a 40-character name passes, and a 41-character one throws.
            if (name.Length > NameMaxLength)
            {
                throw new DomainException(string.Format(Resources.AutomaticScriptNameExceedsMaxLength, NameMaxLength));
            }
        }

        private void ValidateDescription(string description)
        {
            // A 250-character description passes, and a 251-character one throws.
            if (description.Length > DescriptionMaxLength)
            {
                throw new DomainException(string.Format(Resources.AutomaticScriptDescriptionExceedsMaxLength, DescriptionMaxLength));
            }
        }

        private void ValidateSteps(IEnumerable<AutomaticScriptStep> steps)
        {
            ArgumentNullException.ThrowIfNull(steps);
        }

        public override bool Equals(object? obj)
        {
            // The exact runtime types must match, so a derived instance never equals a base
            // instance with the same Id.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            AutomaticScript other = (AutomaticScript)obj;
            return Id.Equals(other.Id);
        }

        /// <summary>
        /// The hash uses only Id, so it stays consistent with Equals when Name, Description or
        /// Steps change.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string? ToString()
        {
            return Name;
        }
    }
}
