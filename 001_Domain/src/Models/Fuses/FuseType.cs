using Common.Helpers;
using System;
using System.Collections.Generic;

namespace Domain.Models.Fuses
{
    /// <summary>
    /// Represents a fuse's type based on the fuse check manual. Contains the name of the fuse and the specified fuses which belong to the type.
    /// </summary>
    public record FuseType
    {
        /// <summary>
        /// Exposed only through ToString, which FuseDelay's indexer compares against when looking a
        /// type up.
        /// </summary>
        private readonly string name;
        
        /// <summary>
        /// Fuses which belong to the type.
        /// </summary>
        public IEnumerable<Fuse> Fuses { get; }

        /// <summary>
        /// Creates a fuse type.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fuses"></param>
        /// <exception cref="ArgumentException"></exception>
        public FuseType(string name, IEnumerable<Fuse> fuses)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A fuse type's name cannot be null or empty.");
            }

            this.name = name;
            // Fuses may be null or empty; nothing here requires a type to hold any fuse.
            Fuses = fuses;
        }

        /// <summary>
        /// Gets a string representation of the fuse type.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return name;
        }
    }
}
