namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Sense type.
    /// </summary>
    public enum SenseType
    {
        #region Elements

        /// <summary>
        /// Leakage, Socket and LEV (Local Equipotential Bonding). 
        /// </summary>
        External,

        /// <summary>
        /// Leakage only, Socket Only. 
        /// </summary>
        Socket,

        /// <summary>
        /// Leakage only, Clamp Only.
        /// </summary>
        Clamp,

        /// <summary>
        /// Touch Leakage only, Clamp or Local.
        /// </summary>
        Tripod

        #endregion
    }
}
