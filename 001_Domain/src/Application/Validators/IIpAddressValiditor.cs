namespace Domain.Application.Validators
{
    /// <summary>
    /// Validates network addresses typed in for the Wifi connection mode.
    /// </summary>
    public interface IIpAddressValiditor
    {
        #region Methods

        /// <summary>
        /// Validate an ip address.
        /// </summary>
        /// <param name="ipAddress">Ip Address</param>
        /// <returns>True if ip address is valid, False otherwise.</returns>
        bool IsValid(string ipAddress);
        
        #endregion
    }
}
