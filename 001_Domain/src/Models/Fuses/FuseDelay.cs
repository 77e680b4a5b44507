using Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Models.Fuses
{
    /// <summary>
    /// Represents a fuse delay type for IEC 60898-1 testing.
    /// A fuse's delay type groups fuses by their nominal current, based on the fuse check manual.
    /// </summary>
    public record FuseDelay
    {
        /// <summary>
        /// This name is the only way to look the delay up: the indexer on FuseTable matches it
        /// through ToString.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Types of fuse.
        /// </summary>
        public IEnumerable<FuseType> Types { get; }

        /// <summary>
        /// Creates a fuse delay.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="types"></param>
        /// <exception cref="ArgumentException"></exception>
        public FuseDelay(string name, IEnumerable<FuseType> types)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A fuse delay's name cannot be null or empty.");
            }

            this.name = name;
            // Types is neither null-checked nor copied; a null here only fails later, when the
            // indexer enumerates it.
            Types = types;
        }

        /// <summary>
        /// Gets the fuse Type with the specific name if it exists.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public FuseType this[string name] => Types.Single(t => t.ToString() == name);

        /// <summary>
        /// Gets a string representation of the fuse delay.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return name;
        }
    }
}
