namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Lead compensation usage type.
    /// </summary>
    public enum LeadCompensationUsage
    {
        /// <summary>
        /// Default is the first member, so an unset value means default compensation.
        /// </summary>
        Default,
        UserDefined
    }
}
