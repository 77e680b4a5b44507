using System;
using System.Collections.Generic;
using System.Linq;

namespace Domain.Models.Fuses
{
    /// <summary>
    /// Represents the entire fuse delay information required for testing according to IEC 60898-1.
    /// For more information, please check the Fuse Check Manual or Paragraph 9.12 of the Standard.
    /// A fuse table contains all the fuse types grouped by their delay type - namely A, B, C, and D.
    /// </summary>
    /// <param name="delays"></param>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public record FuseTable
    {
        /// <summary>
        /// Enumerable of delays for testing according to Paragraph 9.12.
        /// </summary>
        public IEnumerable<FuseDelay> Delays { get; }

        public FuseTable(IEnumerable<FuseDelay> delays)
        {
            // Delays must hold at least one entry; null and empty are rejected separately so each
            // gets its own exception type.
            if (delays == null)
            {
                throw new ArgumentNullException(nameof(delays));
            }

            // Any enumerates the source once here, and a lazy sequence is enumerated again on
            // every later lookup.
            if (!delays.Any())
            {
                throw new ArgumentException("A fuse table must contain at least one delay.");
            }

            Delays = delays;
        }

        /// <summary>
        /// Gets the fuse delay with the specific name if it exists.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public FuseDelay this[string name] => Delays.Single(d => d.ToString() == name);
    }
}
