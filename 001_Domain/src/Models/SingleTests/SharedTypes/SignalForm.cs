namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Signal form type.
    /// </summary>
    public enum SignalForm
    {
        /// <summary>
        /// Plus and Minus follow the written order, so ACPlusMinus starts positive.
        /// </summary>
        ACPlusMinus,
        ACMinusPlus,
        HalfwavePlus,
        HalfwaveMinus,
        DCPlus,
        DCMinus
    }
}
