using Domain.Application.Services;

namespace Presentation.WPF
{
    /// <summary>
    /// Persisted language setting read at startup.
    /// </summary>
    public interface ILanguageServiceContext
    {
        /// <summary>
        /// The culture that shall be set at system start
        /// </summary>
        string LanguageCode { get; set; }
    }
}
