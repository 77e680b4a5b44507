/*
 * Immutable value holding four fuse settings as unparsed strings; the constructor rejects null or
 * empty input, so every constructed instance carries four non-empty values and equals any other
 * instance with the same four strings.
 */
namespace Domain.Models.SingleTests.SharedTypes
{
    public record FuseSelection
    {
        /// <summary>
        /// Checks run in parameter order, so when several arguments are empty the exception names
        /// only the first one, delay; whitespace-only strings pass.
        /// </summary>
        public FuseSelection(string delay, string type, string nominalCurrent, string shortCircutCurrent)
        {
            if (string.IsNullOrEmpty(delay))
            {
                throw new ArgumentException($"A delay cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException($"A type cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(nominalCurrent))
            {
                throw new ArgumentException($"A nominal current cannot be null or empty.");
            }

            if (string.IsNullOrEmpty(shortCircutCurrent))
            {
                throw new ArgumentException($"A short-circuit current cannot be null or empty.");
            }

            Delay = delay;
            Type = type;
            NominalCurrent = nominalCurrent;
            ShortCircutCurrent = shortCircutCurrent;
        }

        public string Delay { get; }

        public string Type { get; }

        public string NominalCurrent { get; }

        public string ShortCircutCurrent { get; }
    }
}
