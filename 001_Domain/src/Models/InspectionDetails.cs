/*
 * Holds the descriptive data of an inspection: its text references, which normative references
 * apply, the control type and interval, which equipment states apply, and a free comment. Optional
 * text values are held as Maybe<string> rather than null. CreateDefault gives a blank starting
 * instance.
 */
using Common;

namespace Domain.Models;

public record InspectionDetails(
    string Description, 
    string ClientReference, 
    string OrderReference, 
    string ControlReference, 
    bool NormativeReference_EN_60204, 
    bool NormativeReference_EN_61439, 
    Maybe<string> OtherNormativeReference, 
    ControlType ControlType, 
    Maybe<string> Interval, 
    bool NewEquipmentState, 
    bool ExtensionEquipmentState, 
    bool ModifiedEquipmentState, 
    bool ExistingEquipmentState, 
    string Comment)
{
    /// <summary>
    /// The default has empty text fields, no optional values, an Initial control type, and only the
    /// new-equipment state set to true.
    /// </summary>
    public static InspectionDetails CreateDefault()
    {
        return new InspectionDetails(
            Description: string.Empty,
            ClientReference: string.Empty,
            OrderReference: string.Empty,
            ControlReference: string.Empty,
            NormativeReference_EN_60204: false,
            NormativeReference_EN_61439: false,
            OtherNormativeReference: Maybe<string>.Nothing,
            ControlType: ControlType.Initial,
            Interval: Maybe<string>.Nothing,
            NewEquipmentState: true,
            ExtensionEquipmentState: false,
            ModifiedEquipmentState: false,
            ExistingEquipmentState: false,
            Comment: string.Empty);
    }
}
