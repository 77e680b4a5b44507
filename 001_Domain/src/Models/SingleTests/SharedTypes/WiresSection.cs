namespace Domain.Models.SingleTests.SharedTypes
{
    /// <summary>
    /// Type of wire section.
    /// </summary>
    public enum WiresSection
    {
        /// <summary>
        /// Underscores stand for decimal points, so _1_5mm means 1.5 mm; the last covers 6 mm and
        /// up.
        /// </summary>
        _0_5mm,
        _0_75mm,
        _1mm,
        _1_5mm,
        _2_5mm,
        _4mm,
        _6mmAndUp
    }
}
