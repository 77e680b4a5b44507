namespace Domain
{
    /// <summary>
    /// Marker class for Domain assembly.
    /// </summary>
    public abstract class DomainAssemblyMarker
    {
        /// <summary>
        /// Protected so the marker can never be instantiated; it only identifies the assembly.
        /// </summary>
        protected DomainAssemblyMarker()
        {
        }
    }
}
