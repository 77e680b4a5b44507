using Common.Helpers;
using System;

namespace Domain.Models.Fuses
{
    /// <summary>
    /// Represents a fuse for testing IEC 60898-1. Contains nominal current, I, and the short-circuit rated current, Icn.
    /// </summary>
    public record Fuse
    {
        /// <summary>
        /// Held as text, not a number, so values are kept exactly as given and never parsed or
        /// checked for a unit or range.
        /// </summary>
        private readonly string _nominalCurrent;

        /// <summary>
        /// Nominal current, I.
        /// </summary>
        public string NominalCurrent => _nominalCurrent;

        private readonly string _shortCircuitCurrent;

        /// <summary>
        /// Short-circuit rated current, Icn.
        /// </summary>
        public string ShortCircuitCurrent => _shortCircuitCurrent;

        /// <summary>
        /// Creates a fuse.
        /// </summary>
        /// <param name="nominalCurrent"></param>
        /// <param name="shortCircuitCurrent"></param>
        /// <exception cref="ArgumentException"></exception>
        public Fuse(string nominalCurrent, string shortCircuitCurrent)
        {
            // Empty is rejected as well as null, but a whitespace-only value such as " " still
            // passes.
            if (string.IsNullOrEmpty(nominalCurrent))
            {
                throw new ArgumentException("A fuse's nominal current cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(shortCircuitCurrent))
            {
                throw new ArgumentException("A fuse's short-circuit current cannot be null or empty.");
            }

            _nominalCurrent = nominalCurrent;
            _shortCircuitCurrent = shortCircuitCurrent;
        }

        /// <summary>
        /// Gets a string representation of the fuse.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Joins both currents with " : " between them, so the nominal current is always the
            // part before the separator.
            return $"{NominalCurrent} : {ShortCircuitCurrent}";
        }
    }
}
