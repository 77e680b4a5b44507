/*
 * Builds an inspection report as a Word document with the Xceed DocX library. A template is
 * loaded, and its "{S:...}" placeholders are filled from inspection, operator, client, supplier
 * and device data. A second document, created separately, collects the tested object, grouped
 * single-test results, visual inspections and automatic-script blocks as tables and spacing
 * paragraphs. Save clears the "{T:Measurements}" paragraph in the template, merges the second
 * document into it, writes the file and opens it through the shell. Both documents live in fields,
 * so Create has to run before anything is appended to the body, and Append(ReportGenerationInfo)
 * before Save, or Save returns without writing anything.
 */
using System.Diagnostics;
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;
using Common;
using Common.Helpers;
using Domain.Application.Services;
using Domain.Models;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.History.VisualInspections;
using Domain.Models.SingleTests;
using Infrastructure.Languages;
using Xceed.Drawing;

namespace Infrastructure.Report;

/// <summary>
/// The class holds its state in two document fields, so one instance builds one report at a time.
/// Calling Create again replaces the body. Calling Append(ReportGenerationInfo) again reloads the
/// template and drops earlier placeholder values.
/// </summary>
public class ReportBuilder : IReportBuilder
{
    /// <summary>
    /// Template-based document. The private Append overloads fill its placeholders, and in Save it
    /// becomes the output file with resultDocument merged in. It stays null until
    /// Append(ReportGenerationInfo) runs, and Save checks for that.
    /// </summary>
    DocX? firstDocument;
    /// <summary>
    /// Body that receives every measurement section. Create sets it, and every other method
    /// dereferences it with the null-forgiving operator. Its InsertTable and InsertParagraph calls
    /// therefore throw a NullReferenceException if Create has not run first.
    /// </summary>
    DocX? resultDocument;

    /// <summary>
    /// Ballot-box glyphs written into checkbox placeholders. The crossed box marks a selected
    /// option and the empty box marks an unselected one.
    /// </summary>
    const string Checked = "☒";
    const string Unchecked = "☐";

    /// <summary>
    /// Read once when the class is first used, and shared by all instances. Only the description
    /// and date lines of automatic-script headers use it.
    /// </summary>
    static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;


    /// <summary>
    /// Starts a report body. The body is created in memory for filePath, but within this class it
    /// is never saved on its own. Its content reaches disk only after Save merges it into the
    /// template.
    /// </summary>
    public void Create(string filePath, CultureInfo cultureInfo)
    {
        // This sets the culture of the calling thread only. AppendAutomaticScriptHeader formats
        // dates with CultureInfo.CurrentCulture, so the later builder calls have to run on this
        // same thread for the culture to apply.
        Thread.CurrentThread.CurrentCulture = cultureInfo;

        resultDocument = DocX.Create(filePath);
    }

    /// <summary>
    /// Finishes the report. It needs a loaded template and a created body. Without a template it
    /// returns silently: no file is written and nothing is opened.
    /// </summary>
    public void Save(string destinationFilePath)
    {
        if (firstDocument is null)
        {
            return;
        }

        // SingleOrDefault throws an InvalidOperationException if more than one paragraph contains
        // the token; if none does, the null-conditional skips the removal. RemoveText(0) deletes
        // the paragraph's text from the first character onward, so the token text does not print,
        // while the now-empty paragraph stays in the document.
        firstDocument.Paragraphs
            .SingleOrDefault(p => p.Text.Contains("{T:Measurements}"))
            ?.RemoveText(0);

        // Appends the body's content to the template. Placeholder replacement already ran on the
        // template alone, so any "{S:...}" text inside the merged content is left as it is.
        firstDocument.InsertDocument(resultDocument, true, true, MergingMode.Remote);
        // Writes to destinationFilePath. The template file on disk changes only if the two paths
        // are the same.
        firstDocument.SaveAs(destinationFilePath);

        // Opening happens only after a successful SaveAs; an exception from SaveAs propagates
        // before this point.
        OpenReport(destinationFilePath);
    }

    /// <summary>
    /// Loads a fresh copy of the template every time, then fills each section's placeholders. Any
    /// earlier firstDocument, together with its replacements, is discarded.
    /// </summary>
    public void Append(ReportGenerationInfo reportGenerationInfo)
    {
        firstDocument = DocX.Load(reportGenerationInfo.TemplateFilePath);
        // The page is turned as the report dialog asks; Save repeats it for the measurements.
        firstDocument.PageLayout.Orientation = reportGenerationInfo.ReportMode == ReportMode.Landscape ? Orientation.Landscape : Orientation.Portrait;

        // The order of these five calls has no effect on the result. Each section uses its own
        // token prefix (Insp_, Op_, Si_, Con_, Inst_), and every token is wrapped in braces, so no
        // token is a substring of another.
        Append(reportGenerationInfo.InspectionDetails);
        Append(reportGenerationInfo.Operator);
        Append(reportGenerationInfo.Client);
        Append(reportGenerationInfo.Supplier);
        Append(reportGenerationInfo.Device);
    }

    /// <summary>
    /// Builds one replace option per placeholder and applies them all to the whole template. Null
    /// text is replaced by empty text, so every listed token disappears from the template even when
    /// its data is missing. The checkbox tokens always receive one of the two glyphs.
    /// </summary>
    void Append(InspectionDetails inspectionDetails)
    {
        List<StringReplaceTextOptions> replacers = [];

        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_Description}",
            NewValue = GetTextIfNotNull(inspectionDetails.Description)
        });
        // Each normative-reference box is independent, so both, either or neither of them may show
        // the crossed glyph.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_AccToEN60204}",
            NewValue = GetChecked(inspectionDetails.NormativeReference_EN_60204)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_AccToEN61439}",
            NewValue = GetChecked(inspectionDetails.NormativeReference_EN_61439)
        });
        // This box and the next token's text both come from the same Maybe. An empty Maybe gives
        // an empty box and blank text. A Maybe holding a value gives a crossed box and shows that
        // value.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_AccToOther}",
            NewValue = GetChecked(inspectionDetails.OtherNormativeReference.HasValue)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_AccToUDF}",
            NewValue = GetOtherNormativeReferenceIfHasValue(inspectionDetails.OtherNormativeReference)
        });
        // The three control-type tokens are all derived from one enum value, so at most one of
        // them shows the crossed glyph. For example, ControlType.Periodic gives empty, crossed,
        // empty. A value that is none of the three leaves all three boxes empty.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_TypeInitial}",
            NewValue = GetInitialControlType(inspectionDetails.ControlType)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_TypePeriodic}",
            NewValue = GetPeriodicControlType(inspectionDetails.ControlType)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_TypeOther}",
            NewValue = GetOtherControlType(inspectionDetails.ControlType)
        });
        // An absent interval leaves this token blank.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_TypeInterval}",
            NewValue = GetInterval(inspectionDetails.Interval)
        });
        // The four equipment-state flags are independent booleans, so several state boxes can be
        // crossed at the same time.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_StatusNew}",
            NewValue = GetChecked(inspectionDetails.NewEquipmentState)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_StatusExtension}",
            NewValue = GetChecked(inspectionDetails.ExtensionEquipmentState)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_StatusModified}",
            NewValue = GetChecked(inspectionDetails.ModifiedEquipmentState)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_StatusExisting}",
            NewValue = GetChecked(inspectionDetails.ExistingEquipmentState)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_Comments}",
            NewValue = GetTextIfNotNull(inspectionDetails.Comment)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_ClientRef}",
            NewValue = GetTextIfNotNull(inspectionDetails.ClientReference)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_OrderRef}",
            NewValue = GetTextIfNotNull(inspectionDetails.OrderReference)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Insp_Reference}",
            NewValue = GetTextIfNotNull(inspectionDetails.ControlReference)
        });

        // firstDocument is non-null here because this overload is called only from
        // Append(ReportGenerationInfo), right after the template is loaded. Each ReplaceText
        // searches the whole document for its token.
        foreach (var replacer in replacers)
        {
            firstDocument!.ReplaceText(replacer);
        }
    }

    /// <summary>
    /// Fills the operator block of the template from the operator's name, company, address and
    /// contact fields.
    /// </summary>
    void Append(Operator @operator)
    {
        List<StringReplaceTextOptions> replacers = [];

        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Operator}",
            NewValue = GetTextIfNotNull(@operator.Name)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Company}",
            NewValue = GetTextIfNotNull(@operator.CompanyName)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Address1}",
            NewValue = GetTextIfNotNull(@operator.Address)
        });
        // There is no source field for the second address line, so this token is always replaced
        // with empty text and simply vanishes from the template.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Address2}",
            NewValue = string.Empty
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Zip}",
            NewValue = GetTextIfNotNull(@operator.PostalCode)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_City}",
            NewValue = GetTextIfNotNull(@operator.City) 
        });
        // The State token receives the country value.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_State}",
            NewValue = GetTextIfNotNull(@operator.Country)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Phone}",
            NewValue = GetTextIfNotNull(@operator.PhoneNumber)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Fax}",
            NewValue = GetTextIfNotNull(@operator.Fax)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Op_Email}",
            NewValue = GetTextIfNotNull(@operator.Email) 
        });

        // Applied in list order, once per token, exactly as in the inspection section.
        foreach (var replacer in replacers)
        {
            firstDocument!.ReplaceText(replacer);
        }
    }

    /// <summary>
    /// Client data goes into the site ("Si_") tokens. The company name fills the Site token, and
    /// the client comment fills the site comments token.
    /// </summary>
    void Append(Client client)
    {
        List<StringReplaceTextOptions> replacers = [];

        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Site}",
            NewValue = GetTextIfNotNull(client.CompanyName)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Contact}",
            NewValue = GetTextIfNotNull(client.Contact)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Address1}",
            NewValue = GetTextIfNotNull(client.Address)
        });
        // As in the operator block, the second address line is always emptied.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Address2}",
            NewValue = string.Empty
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Zip}",
            NewValue = GetTextIfNotNull(client.PostalCode)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_City}",
            NewValue = GetTextIfNotNull(client.City)
        });
        // The State token receives the client's country.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_State}",
            NewValue = GetTextIfNotNull(client.Country) 
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Phone}",
            NewValue = GetTextIfNotNull(client.PhoneNumber) 
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Fax}",
            NewValue = GetTextIfNotNull(client.Fax) 
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Email}",
            NewValue = GetTextIfNotNull(client.Email) 
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Si_Comments}",
            NewValue = GetTextIfNotNull(client.Comment) 
        });

        foreach (var replacer in replacers)
        {
            firstDocument!.ReplaceText(replacer);
        }
    }

    /// <summary>
    /// Supplier data goes into the "Con_" tokens. The field mapping is the same as in the operator
    /// block.
    /// </summary>
    void Append(Supplier supplier)
    {
        List<StringReplaceTextOptions> replacers = [];

        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Name}",
            NewValue = GetTextIfNotNull(supplier.Name)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Company}",
            NewValue = GetTextIfNotNull(supplier.CompanyName)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Address1}",
            NewValue = GetTextIfNotNull(supplier.Address) 
        });
        // The second address line is always emptied here as well.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Address2}",
            NewValue = string.Empty
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Zip}",
            NewValue = GetTextIfNotNull(supplier.PostalCode)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_City}",
            NewValue = GetTextIfNotNull(supplier.City)
        });
        // The State token receives the supplier's country.
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_State}",
            NewValue = GetTextIfNotNull(supplier.Country)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Phone}",
            NewValue = GetTextIfNotNull(supplier.PhoneNumber)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Fax}",
            NewValue = GetTextIfNotNull(supplier.Fax)
        });
        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Con_Email}",
            NewValue = GetTextIfNotNull(supplier.Email)
        });

        foreach (var replacer in replacers)
        {
            firstDocument!.ReplaceText(replacer);
        }
    }

    /// <summary>
    /// Only the model name and serial number of the device are placed in the template.
    /// </summary>
    void Append(Device device)
    {
        List<StringReplaceTextOptions> replacers = [];

        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Inst_Model}",
            NewValue = GetTextIfNotNull(device.ModelName)
        });


        replacers.Add(new StringReplaceTextOptions
        {
            SearchValue = "{S:Inst_SerNum}",
            NewValue = GetTextIfNotNull(device.SerialNumber)
        });

        // firstDocument was loaded by the caller just before this point.
        foreach (var replacer in replacers)
        {
            firstDocument!.ReplaceText(replacer);
        }
    }


    /// <summary>
    /// Maps null to empty text. An empty or whitespace string passes through unchanged.
    /// </summary>
    static string GetTextIfNotNull(string? text) => 
        text ?? string.Empty;

    /// <summary>
    /// Returns the interval text when present, otherwise empty text, so the token is still removed.
    /// </summary>
    static string GetInterval(Maybe<string> interval)
    {
        return interval.HasValue 
            ? interval.Value 
            : string.Empty;
    }

    /// <summary>
    /// Each of these three selectors tests for a single ControlType member and returns the crossed
    /// glyph only for that member. Together they render a single-choice group.
    /// </summary>
    static string GetInitialControlType(ControlType controlType) =>
        controlType switch
        {
            ControlType.Initial => Checked,
            _                   => Unchecked
        };

    static string GetPeriodicControlType(ControlType controlType) =>
        controlType switch
        {
            ControlType.Periodic => Checked,
            _                    => Unchecked
        };

    static string GetOtherControlType(ControlType controlType) =>
        controlType switch
        {
            ControlType.Other => Checked,
            _                 => Unchecked
        };

    /// <summary>
    /// false maps to the empty box and the discard arm maps to the crossed box. A bool has only two
    /// values, so the discard arm is reached only for true.
    /// </summary>
    static string GetChecked(bool isChecked) =>
         isChecked switch
         {
             false => Unchecked,
             _     => Checked
         };

    /// <summary>
    /// Returns the stored text when the Maybe holds a value, otherwise empty text. This keeps the
    /// text token in step with the box that GetChecked derives from HasValue.
    /// </summary>
    static string GetOtherNormativeReferenceIfHasValue(Maybe<string> otherNormativeReference)
    {
        return otherNormativeReference.HasValue
            ? otherNormativeReference.Value
            : string.Empty;
    }


    /// <summary>
    /// Passes the tested object to an Append overload on DocX. Everything goes into the body in
    /// call order, so this content comes before the measurement sections only if it is called
    /// before them.
    /// </summary>
    public void Append(TestedObject testedObject)
    {
        resultDocument!.Append(testedObject);
    }

    /// <summary>
    /// Writes the top-level single-test section: a title table, then eleven groups in a fixed
    /// order. When no measure is a single test, nothing at all is written, not even spacing.
    /// </summary>
    public void AppendSingleTests(IEnumerable<MeasureResult> measures)
    {
        if (measures.Any(m => m.Type is MeasureType.SingleTest))
        {
            // Top-level titles use height 32 and the default isAutoScript of false.
            AppendMeasureTypeHeader(MeasureType.SingleTest, 32, ReportColors.SingleTestHeaderBackground);

            // Each flag scans the whole sequence, so measures is enumerated many times here and
            // again inside the group methods. A lazily evaluated sequence is re-run on every scan.
            bool hasContinuity = HasContinuityMeasures(measures);
            bool hasInsulation = HasInsulationMeasures(measures);
            bool hasDielectric = HasDielectricMeasures(measures);
            bool hasRCD = HasRCDMeasures(measures);
            bool hasImpedance = HasImpedanceMeasures(measures);
            bool hasPower = HasPowerMeasures(measures);
            bool hasPowerAndLeakage = HasPowerAndLeakage(measures);
            bool hasLeakage = HasLeakageMeasures(measures);
            bool hasTouchLeakage = HasTouchLeakageMeasures(measures);
            bool hasDischarge = HasDischargeMeasures(measures);
            bool hasPhaseRotation = HasPhaseRotation(measures);

            // temp names the group that is rendered last among those that have data. The checks
            // run in the opposite order to the rendering below, so the first match is the latest
            // group. For example, with only insulation and RCD measures, every flag from phase
            // rotation down to impedance is false and temp becomes "RCD". If no flag is set, temp
            // stays empty and no group is treated as last.
            string temp = string.Empty;

            if (hasPhaseRotation)
            {
                temp = "PhaseRotation";

            }
            else if (hasDischarge)
            {
                temp = "Discharge";
            }
            else if (hasTouchLeakage)
            {
                temp = "TouchLeakage";
            }
            else if (hasLeakage)
            {
                temp = "Leakage";
            }
            else if (hasPowerAndLeakage)
            {
                temp = "PowerAndLeakage";
            }
            else if (hasPower)
            {
                temp = "Power";
            }
            else if (hasImpedance)
            {
                temp = "Impedance";
            }
            else if (hasRCD)
            {
                temp = "RCD";
            }
            else if (hasDielectric)
            {
                temp = "Dielectric";
            }
            else if (hasInsulation)
            {
                temp = "Insulation";
            }
            else if (hasContinuity)
            {
                temp = "Continuity";
            }

            // isLast drops only the trailing blank paragraph of the group named by temp. Every
            // other call, including calls for groups with no data, still adds one. With only
            // insulation and RCD measures this gives ten blank paragraphs, one for each group
            // except RCD.
            AppendContinuityResults(measures, isLast: temp == "Continuity");
            AppendInsulationResults(measures, isLast: temp == "Insulation");
            AppendDielectricResults(measures, isLast: temp == "Dielectric");
            AppendRCDResults(measures,        isLast: temp == "RCD");
            AppendImpedanceResults(measures,  isLast: temp == "Impedance");
            AppendPowerResults(measures,      isLast: temp == "Power");
            AppendPowerAndLeakageResults(measures, isLast: temp == "PowerAndLeakage");
            AppendLeakageResults(measures,          isLast: temp == "Leakage");
            AppendTouchLeakageResults(measures,     isLast: temp == "TouchLeakage");
            AppendDischargeResults(measures,        isLast: temp == "Discharge");
            AppendPhaseRotationResults(measures,    isLast: temp == "PhaseRotation");
        }
    }

    /// <summary>
    /// Writes the visual-inspection title and results only when at least one measure has that type.
    /// isAutoScript defaults to false here, so the title gets the extra unspaced paragraph before
    /// it.
    /// </summary>
    public void AppendVisualInspections(IEnumerable<MeasureResult> measures)
    {
        if (measures.Any(m => m.Type is MeasureType.VisualInspection))
        {
            AppendMeasureTypeHeader(MeasureType.VisualInspection, 32, ReportColors.SingleTestHeaderBackground);
            AppendVisualInspectionResults(measures);
        }
    }

    /// <summary>
    /// Writes the automatic-scripts title when any script result exists, then one block per script.
    /// Each block renders that script's own nested measures.
    /// </summary>
    public void AppendAutomaticScripts(IEnumerable<MeasureResult> measures)
    {
        if (measures.Any(m => m.Type is MeasureType.AutomaticScript))
        {
            AppendMeasureTypeHeader(MeasureType.AutomaticScript, 32, ReportColors.SingleTestHeaderBackground);
            AppendAutomaticScriptResults(measures);
        }
    }


    /// <summary>
    /// Places spacing paragraphs around a centred title table. Every case starts with a paragraph
    /// that has 10 spacing after. Visual-inspection and automatic-script titles outside a script
    /// also get an unspaced paragraph before the table. Every call ends with an unspaced paragraph,
    /// and an unlisted MeasureType adds only that final one.
    /// </summary>
    void AppendMeasureTypeHeader(MeasureType measureType, int height, Color background, bool isAutoScript = false)
    {
        switch (measureType)
        {
            // The single-test title never gets the extra unspaced paragraph, whether it is inside
            // a script or not.
            case MeasureType.SingleTest:
                AppendEmptyLineWithSpacingAfter();

                BuildMeasureTypeHeader(Resources.SingleTests, height, background, isAutoScript);
                break;
            case MeasureType.VisualInspection:
                AppendEmptyLineWithSpacingAfter();

                if (!isAutoScript)
                {
                    AppendEmptyLineWithoutSpacing();
                }

                BuildMeasureTypeHeader(Resources.VisualInspections, height, background, isAutoScript);
                break;
            case MeasureType.AutomaticScript:
                AppendEmptyLineWithSpacingAfter();

                if (!isAutoScript)
                {
                    AppendEmptyLineWithoutSpacing();
                }

                BuildMeasureTypeHeader(Resources.AutomaticScripts, height, background, isAutoScript);
                break;
        }

        AppendEmptyLineWithoutSpacing();
    }

    /// <summary>
    /// Maps a subtype to its group label, so a caller can pass any member of the group. Each group
    /// method passes one representative, such as RCDPulse for RCD. A type that is not listed writes
    /// nothing.
    /// </summary>
    void AppendSingleTestHeader(SingleTestType singleTestType, string autoScriptName)
    {
        switch (singleTestType)
        {
            case SingleTestType.ContinuityExternal:
            case SingleTestType.ContinuitySocket:
                BuildSingleTestHeader(Resources.Continuity, autoScriptName);
                break;
            case SingleTestType.InsulationExternal:
            case SingleTestType.InsulationSocket:
                BuildSingleTestHeader(Resources.Insulation, autoScriptName);
                break;
            case SingleTestType.DielectricSingleVoltage:
            case SingleTestType.DielectricRamp:
                BuildSingleTestHeader(Resources.Dielectric, autoScriptName);
                break;
            case SingleTestType.RCDNoTrip:
            case SingleTestType.RCDPulse:
            case SingleTestType.RCDRamp:
                BuildSingleTestHeader(Resources.RCD, autoScriptName);
                break;
            case SingleTestType.LoopImpedance:
            case SingleTestType.LineImpedance:
                BuildSingleTestHeader(Resources.Impedance, autoScriptName);
                break;
            case SingleTestType.PowerClamp:
            case SingleTestType.PowerSocket:
                BuildSingleTestHeader(Resources.Power, autoScriptName);
                break;
            case SingleTestType.PowerAndLeakage:
                BuildSingleTestHeader(Resources.PowerAndLeakage, autoScriptName);
                break;
            case SingleTestType.LeakageDirectSocket:
            case SingleTestType.LeakageDirectClamp:
            case SingleTestType.LeakageDifferentialSocket:
            case SingleTestType.LeakageDifferentialClamp:
            case SingleTestType.LeakageSubstitution:
                BuildSingleTestHeader(Resources.Leakage, autoScriptName);
                break;
            case SingleTestType.TouchLeakageSocket:
            case SingleTestType.TouchLeakageTripod:
                BuildSingleTestHeader(Resources.TouchLeakage, autoScriptName);
                break;
            case SingleTestType.DischargeSocket:
            case SingleTestType.DischargeTripod:
                BuildSingleTestHeader(Resources.DischargeTime, autoScriptName);
                break;
            case SingleTestType.PhaseRotation:
                BuildSingleTestHeader(Resources.PhaseRotation, autoScriptName);
                break;
        }
    }

    /// <summary>
    /// Writes a one-row, one-column shaded table with height 16 and a left-aligned label. With a
    /// script name, the label is followed by " • " and the name in a second style. With the default
    /// empty string, only the label is written.
    /// </summary>
    void BuildSingleTestHeader(string text, string autoScriptName = "")
    {
        Table singleTestTable = resultDocument!.InsertTable(rowCount: 1, columnCount: 1);

        var background = ReportColors.SingleTestHeaderBackground;
        var height = 16;
        // The table's shading pattern is derived from the same header background colour.
        var shadingPattern = ReportColors.GetShadingPattern(background);

        singleTestTable.ShadingPattern = shadingPattern;

        var singleTestFormatting = ReportStyles.SingleTestHeader;
        var autoScriptNameFormatting = ReportStyles.AutoScriptName;

        var row = singleTestTable.Rows[0];
        row.Height = height;

        var cell = row.Cells[0];
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.left;
        
        if (autoScriptName != "")
        {
            // Append returns the paragraph, so the chained call continues the same line with a
            // different style.
            cell.Paragraphs[0].Append(text, singleTestFormatting)
                .Append($" • {autoScriptName}", autoScriptNameFormatting);
        }
        else
        {
            cell.Paragraphs[0].Append(text, singleTestFormatting);
        }
    }

    /// <summary>
    /// Works like the group header, but the label is centred and the caller supplies the height and
    /// background. The style depends on isAutoScript: at top level the callers pass height 32 with
    /// the single-test colour, and inside scripts height 24 with the script colour.
    /// </summary>
    void BuildMeasureTypeHeader(string text, int height, Color background, bool isAutoScript)
    {
        Table singleTestTable = resultDocument!.InsertTable(rowCount: 1, columnCount: 1);

        var shadingPattern = ReportColors.GetShadingPattern(background);

        singleTestTable.ShadingPattern = shadingPattern;

        var formatting = isAutoScript ? ReportStyles.AutoScriptTitleHeader : ReportStyles.TitleHeader;

        var row = singleTestTable.Rows[0];
        row.Height = height;

        var cell = row.Cells[0];
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Append(text, formatting);
    }

    /// <summary>
    /// The group methods share this pattern. A group header is written when any member type exists.
    /// Then each subtype's results are appended as their own typed array, in a fixed order. Finally
    /// an unspaced blank paragraph is added unless isLast is set. ContinuityExternal is passed only
    /// to pick the label.
    /// </summary>
    void AppendContinuityResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasContinuityMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.ContinuityExternal, autoScriptName);
        }

        AppendContinuityExternalResults(measures);
        AppendContinuitySocketResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    /// <summary>
    /// Used here for the header decision and in both single-test sections to choose the last group.
    /// </summary>
    static bool HasContinuityMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest &&
                                 (m.SingleTestType == SingleTestType.ContinuityExternal ||
                                  m.SingleTestType == SingleTestType.ContinuitySocket));
    }

    /// <summary>
    /// Filters on both Type and subtype before GetResult&lt;T&gt;, so the result type requested
    /// matches the subtype. The DocX Append overload is called only with a non-empty array.
    /// </summary>
    void AppendContinuityExternalResults(IEnumerable<MeasureResult> measures)
    {
        var continuityExternalResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.ContinuityExternal)
            .Select(m => m.GetResult<ContinuityExternalResult>())
            .ToArray();

        if (continuityExternalResults.Length is not 0)
        {
            // The Append overload is chosen at compile time from the array's element type, so each
            // subtype gets its own rendering.
            resultDocument!.Append(continuityExternalResults);
        }
    }

    /// <summary>
    /// Socket results always follow external results within the continuity group.
    /// </summary>
    void AppendContinuitySocketResults(IEnumerable<MeasureResult> measures)
    {
        var continuitySocketResults = measures
            .Where(m => m.Type == MeasureType.SingleTest &&
                        m.SingleTestType == SingleTestType.ContinuitySocket)
            .Select(m => m.GetResult<ContinuitySocketResult>())
            .ToArray();

        if (continuitySocketResults.Length is not 0)
        {
            resultDocument!.Append(continuitySocketResults);
        }
    }

    /// <summary>
    /// The insulation group follows the same pattern: one header, then external results, then
    /// socket results.
    /// </summary>
    void AppendInsulationResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasInsulationMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.InsulationExternal, autoScriptName);
        }

        AppendInsulationExternalResults(measures);
        AppendInsulationSocketResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    /// <summary>
    /// The two insulation subtypes together decide both the header and whether this group can be
    /// last.
    /// </summary>
    static bool HasInsulationMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest &&
                                 (m.SingleTestType == SingleTestType.InsulationExternal ||
                                  m.SingleTestType == SingleTestType.InsulationSocket));
    }

    void AppendInsulationExternalResults(IEnumerable<MeasureResult> measures)
    {
        InsulationExternalResult[] insulationExternalResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.InsulationExternal)
            .Select(m => m.GetResult<InsulationExternalResult>())
            .ToArray();

        if (insulationExternalResults.Length is not 0)
        {
            resultDocument!.Append(insulationExternalResults);
        }
    }

    void AppendInsulationSocketResults(IEnumerable<MeasureResult> measures)
    {
        InsulationSocketResult[] insulationSocketResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.InsulationSocket)
            .Select(m => m.GetResult<InsulationSocketResult>())
            .ToArray();

        if (insulationSocketResults.Length is not 0)
        {
            resultDocument!.Append(insulationSocketResults);
        }
    }

    /// <summary>
    /// Single-voltage results are rendered before ramp results, under one dielectric header.
    /// </summary>
    void AppendDielectricResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasDielectricMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.DielectricSingleVoltage, autoScriptName);
        }

        AppendDielectricSingleVoltageResults(measures);
        AppendDielectricRampResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    static bool HasDielectricMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest &&
                                 (m.SingleTestType == SingleTestType.DielectricSingleVoltage ||
                                  m.SingleTestType == SingleTestType.DielectricRamp));
    }

    void AppendDielectricSingleVoltageResults(IEnumerable<MeasureResult> measures)
    {
        var dielectricSingleVoltageResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.DielectricSingleVoltage)
            .Select(m => m.GetResult<DielectricSingleVoltageResult>())
            .ToArray();

        if (dielectricSingleVoltageResults.Length is not 0)
        {
            resultDocument!.Append(dielectricSingleVoltageResults);
        }
    }

    void AppendDielectricRampResults(IEnumerable<MeasureResult> measures)
    {
        var dielectricRampResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.DielectricRamp)
            .Select(m => m.GetResult<DielectricRampResult>())
            .ToArray();

        if (dielectricRampResults.Length is not 0)
        {
            resultDocument!.Append(dielectricRampResults);
        }
    }

    /// <summary>
    /// RCDPulse only selects the label. The rendering order is no-trip, then pulse, then ramp.
    /// </summary>
    void AppendRCDResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasRCDMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.RCDPulse, autoScriptName);
        }

        AppendRCDNoTripMeasureResults(measures);
        AppendRCDPulsMeasureResults(measures);
        AppendRCDRampMeasureResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    /// <summary>
    /// Any of the three RCD subtypes is enough to produce the header.
    /// </summary>
    static bool HasRCDMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest &&
                                 (m.SingleTestType == SingleTestType.RCDPulse || 
                                  m.SingleTestType == SingleTestType.RCDRamp ||
                                  m.SingleTestType == SingleTestType.RCDNoTrip));
    }

    void AppendRCDNoTripMeasureResults(IEnumerable<MeasureResult> measures)
    {
        var rcdNoTripResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.RCDNoTrip)
            .Select(m => m.GetResult<RCDNoTripResult>())
            .ToArray();

        if (rcdNoTripResults.Length is not 0)
        {
            resultDocument!.Append(rcdNoTripResults);
        }
    }

    void AppendRCDPulsMeasureResults(IEnumerable<MeasureResult> measures)
    {
        var rcdPulseResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.RCDPulse)
            .Select(m => m.GetResult<RCDPulseResult>())
            .ToArray();

        if (rcdPulseResults.Length is not 0)
        {
            resultDocument!.Append(rcdPulseResults);
        }
    }

    void AppendRCDRampMeasureResults(IEnumerable<MeasureResult> measures)
    {
        var rcdRampResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.RCDRamp)
            .Select(m => m.GetResult<RCDRampResult>())
            .ToArray();

        if (rcdRampResults.Length is not 0)
        {
            resultDocument!.Append(rcdRampResults);
        }
    }

    /// <summary>
    /// The header is chosen through LineImpedance, but loop results are rendered before line
    /// results.
    /// </summary>
    void AppendImpedanceResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasImpedanceMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.LineImpedance, autoScriptName);
        }

        AppendLoopImpedanceResults(measures);
        AppendLineImpedanceResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    static bool HasImpedanceMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest &&
                                 (m.SingleTestType == SingleTestType.LineImpedance || 
                                  m.SingleTestType == SingleTestType.LoopImpedance));
    }

    /// <summary>
    /// The `is` patterns compare the enum constants with the same effect as == in the sibling
    /// methods.
    /// </summary>
    void AppendLineImpedanceResults(IEnumerable<MeasureResult> measures)
    {
        LineImpedanceResult[] lineImpedanceResults = measures
            .Where(m => m.Type is MeasureType.SingleTest && m.SingleTestType is SingleTestType.LineImpedance)
            .Select(m => m.GetResult<LineImpedanceResult>())
            .ToArray();

        if (lineImpedanceResults.Length is not 0)
        {
            resultDocument!.Append(lineImpedanceResults);
        }
    }

    void AppendLoopImpedanceResults(IEnumerable<MeasureResult> measures)
    {
        LoopImpedanceResult[] loopImpedanceResults = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.LoopImpedance)
                                                             .Select(m => m.GetResult<LoopImpedanceResult>())
                                                             .ToArray();

        if (loopImpedanceResults.Length is not 0)
        {
            resultDocument!.Append(loopImpedanceResults);
        }
    }

    /// <summary>
    /// PowerClamp only selects the label. Socket results are rendered before clamp results.
    /// </summary>
    void AppendPowerResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasPowerMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.PowerClamp, autoScriptName);
        }

        AppendPowerSocketResults(measures);
        AppendPowerClampResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    static bool HasPowerMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest &&
                                 (m.SingleTestType == SingleTestType.PowerSocket ||
                                  m.SingleTestType == SingleTestType.PowerClamp));
    }

    void AppendPowerClampResults(IEnumerable<MeasureResult> measures)
    {
        PowerClampResult[] powerClampResults = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.PowerClamp)
                                                        .Select(m => m.GetResult<PowerClampResult>())
                                                        .ToArray();

        if (powerClampResults.Length is not 0)
        {
            resultDocument!.Append(powerClampResults);
        }
    }

    void AppendPowerSocketResults(IEnumerable<MeasureResult> measures)
    {
        PowerSocketResult[] powerSocketResults = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.PowerSocket)
                                                         .Select(m => m.GetResult<PowerSocketResult>())
                                                         .ToArray();

        if (powerSocketResults.Length is not 0)
        {
            resultDocument!.Append(powerSocketResults);
        }
    }

    /// <summary>
    /// This group has a single subtype, so the method filters once and uses the array length in
    /// place of a Has check. The header is written only when results exist, and isLast is handled
    /// the same way as in the other groups.
    /// </summary>
    void AppendPowerAndLeakageResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        PowerAndLeakageResult[] results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.PowerAndLeakage)
                                                  .Select(m => m.GetResult<PowerAndLeakageResult>())
                                                  .ToArray();

        if (results.Length is not 0)
        {
            AppendSingleTestHeader(SingleTestType.PowerAndLeakage, autoScriptName);

            resultDocument!.Append(results);
        }

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    static bool HasPowerAndLeakage(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest &&
                                 m.SingleTestType == SingleTestType.PowerAndLeakage);
    }

    /// <summary>
    /// All five leakage subtypes share one header and are rendered in this order: direct socket,
    /// direct clamp, differential socket, differential clamp, substitution.
    /// </summary>
    void AppendLeakageResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasLeakageMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.LeakageDirectSocket, autoScriptName);
        }

        AppendLeakageDirectSocketResults(measures);
        AppendLeakageDirectClampResults(measures);
        AppendLeakageDifferentialSocketResults(measures);
        AppendLeakageDifferentialClampResults(measures);
        AppendLeakageSubstitutionResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    static bool HasLeakageMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest && 
                                 (m.SingleTestType == SingleTestType.LeakageDirectSocket ||
                                  m.SingleTestType == SingleTestType.LeakageDirectClamp ||
                                  m.SingleTestType == SingleTestType.LeakageDifferentialSocket ||
                                  m.SingleTestType == SingleTestType.LeakageDifferentialClamp ||
                                  m.SingleTestType == SingleTestType.LeakageSubstitution));
    }

    void AppendLeakageDirectSocketResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.LeakageDirectSocket)
                              .Select(m => m.GetResult<LeakageDirectSocketResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    void AppendLeakageDirectClampResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.LeakageDirectClamp)
                              .Select(m => m.GetResult<LeakageDirectClampResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    void AppendLeakageDifferentialSocketResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.LeakageDifferentialSocket)
                              .Select(m => m.GetResult<LeakageDifferentialSocketResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    void AppendLeakageDifferentialClampResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.LeakageDifferentialClamp)
                              .Select(m => m.GetResult<LeakageDifferentialClampResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    void AppendLeakageSubstitutionResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.LeakageSubstitution)
                              .Select(m => m.GetResult<LeakageSubstitutionResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    /// <summary>
    /// Socket results are rendered before tripod results, under one touch-leakage header.
    /// </summary>
    void AppendTouchLeakageResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasTouchLeakageMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.TouchLeakageSocket, autoScriptName);
        }

        AppendTouchLeakageSocketResults(measures);
        AppendTouchLeakageTripodResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    static bool HasTouchLeakageMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest && 
                                 (m.SingleTestType == SingleTestType.TouchLeakageSocket ||
                                  m.SingleTestType == SingleTestType.TouchLeakageTripod));
    }

    void AppendTouchLeakageSocketResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.TouchLeakageSocket)
                              .Select(m => m.GetResult<TouchLeakageSocketResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    void AppendTouchLeakageTripodResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.TouchLeakageTripod)
                              .Select(m => m.GetResult<TouchLeakageTripodResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    /// <summary>
    /// This group's header uses the discharge-time label. Socket results are rendered before tripod
    /// results.
    /// </summary>
    void AppendDischargeResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        if (HasDischargeMeasures(measures))
        {
            AppendSingleTestHeader(SingleTestType.DischargeSocket, autoScriptName);
        }

        AppendDischargeSocketResults(measures);
        AppendDischargeTripodResults(measures);

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    static bool HasDischargeMeasures(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest && 
                                 (m.SingleTestType == SingleTestType.DischargeSocket ||
                                  m.SingleTestType == SingleTestType.DischargeTripod));
    }

    void AppendDischargeSocketResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.DischargeSocket)
                              .Select(m => m.GetResult<DischargeSocketResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    void AppendDischargeTripodResults(IEnumerable<MeasureResult> measures)
    {
        var results = measures.Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.DischargeTripod)
                              .Select(m => m.GetResult<DischargeTripodResult>())
                              .ToArray();

        if (results.Length is not 0)
        {
            resultDocument!.Append(results);
        }
    }

    /// <summary>
    /// Like the power-and-leakage group, this one filters once and writes the header only when
    /// results exist. Phase rotation is rendered last among the eleven groups.
    /// </summary>
    void AppendPhaseRotationResults(IEnumerable<MeasureResult> measures, string autoScriptName = "", bool isLast = false)
    {
        var phaseRotationResults = measures
            .Where(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.PhaseRotation)
            .Select(m => m.GetResult<PhaseRotationResult>())
            .ToArray();

        if (phaseRotationResults.Length is not 0)
        {
            AppendSingleTestHeader(SingleTestType.PhaseRotation, autoScriptName);

            resultDocument!.Append(phaseRotationResults);
        }

        if (!isLast)
        {
            AppendEmptyLineWithoutSpacing();
        }
    }

    /// <summary>
    /// Used only when choosing the last group in the two single-test sections.
    /// </summary>
    static bool HasPhaseRotation(IEnumerable<MeasureResult> measures)
    {
        return measures.Any(m => m.Type == MeasureType.SingleTest && m.SingleTestType == SingleTestType.PhaseRotation);
    }
    

    /// <summary>
    /// Unlike the single-test helpers, this passes the array through without a length check,
    /// together with the script name. Both callers check for a visual inspection first, so the
    /// array is non-empty here.
    /// </summary>
    void AppendVisualInspectionResults(IEnumerable<MeasureResult> measures, string autoScriptName = "")
    {
        VisualInspectionResult[] visualInspections = measures.Where(m => m.Type == MeasureType.VisualInspection)
                                                             .Select(m => m.GetResult<VisualInspectionResult>())
                                                             .ToArray();

        resultDocument!.Append(visualInspections, autoScriptName);
    }

    /// <summary>
    /// Renders the scripts in sequence order, each as a self-contained block.
    /// </summary>
    void AppendAutomaticScriptResults(IEnumerable<MeasureResult> results)
    {
        AutomaticScriptResult[] automaticScriptResults = results.Where(m => m.Type == MeasureType.AutomaticScript)
                                                                .Select(m => m.GetResult<AutomaticScriptResult>())
                                                                .ToArray();

        foreach(var automaticScriptResult in automaticScriptResults)
        {
            AppendAutomaticScript(automaticScriptResult);
        }
    }

    /// <summary>
    /// Block order is: name banner, description and date table, the script's single tests, then its
    /// visual inspections. A script with neither kind of measure still gets its banner and header
    /// table.
    /// </summary>
    void AppendAutomaticScript(AutomaticScriptResult automaticScript)
    {
        AppendSingleTestTypeHeader(automaticScript.Name);
        AppendAutomaticScriptHeader(automaticScript);
        AppendSingleTests(automaticScript);
        AppendVisualInspections(automaticScript);
    }

    /// <summary>
    /// Writes the script's name as a left-aligned banner. It is a one-cell table of height 16, with
    /// both the table shading and the cell fill set to the type-header background.
    /// </summary>
    void AppendSingleTestTypeHeader(string automaticScriptName)
    {
        Table singleTestTypeTable = resultDocument!.InsertTable(rowCount: 1, columnCount: 1);
        Row row = singleTestTypeTable.Rows[0];

        var cell = row.Cells[0];

        var background = ReportColors.SingleTestTypeHeaderBackground;
        var shadingPattern = ReportColors.GetShadingPattern(background);

        singleTestTypeTable.ShadingPattern = shadingPattern;
        row.Height = 16;

        cell.FillColor = background;
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0]
            .Alignment = Alignment.left;

        cell.Paragraphs[0]
            .Append(automaticScriptName, ReportStyles.AutoScriptNameHeader);
    }

    /// <summary>
    /// Builds a five-column row, fills each cell with the comment-row colour, sizes the columns
    /// with the shared widths, then merges the row into one cell. The description and date
    /// therefore span the full table width.
    /// </summary>
    void AppendAutomaticScriptHeader(AutomaticScriptResult automaticScript)
    {
        var updateTitleRowColor = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        Table titleTable = resultDocument!.InsertTable(rowCount: 1, columnCount: 5);
        Row titleRow = titleTable.Rows[0];

        foreach (var cell in titleRow.Cells)
        {
            cell.FillColor = updateTitleRowColor.Fill;
        }

        // The widths are applied to all five columns first. After MergeCells(0, 4), cell 0 covers
        // the whole row.
        titleTable.SetWidths(ReportConstants.ColumnWidths);
        titleRow.MergeCells(0, 4);

        Cell descriptionCell = titleRow.Cells[0];

        descriptionCell.VerticalAlignment = VerticalAlignment.Center;

        Paragraph parDescription = descriptionCell.Paragraphs[0];

        // Each of the two lines gets 5 spacing before and 5 after.
        parDescription.SpacingBefore(5);

        parDescription
            .Append($"{Resources.Description}: {automaticScript.Description}", DefaultFormatting)
            .SpacingAfter(5);

        // InsertParagraph on the cell adds the date as a second paragraph inside the same merged
        // cell.
        Paragraph parDate = descriptionCell.InsertParagraph();

        parDate.SpacingBefore(5);

        // The date is formatted with the culture that Create set on the current thread.
        parDate
            .Append($"{Resources.DateTime}: {automaticScript.ExecutedAt.ToLocalizedShortDateTime(CultureInfo.CurrentCulture)}", DefaultFormatting)
            .SpacingAfter(5);
    }
    
    /// <summary>
    /// Uses the same logic as the public overload, but on the script's own measures. The header is
    /// 24 high, in the script colour, with the script style. The script name is passed to each
    /// group, so group headers read as the label followed by " • " and the name.
    /// </summary>
    void AppendSingleTests(AutomaticScriptResult automaticScript)
    {
        if (automaticScript.MeasureResults.Any(m => m.Type is MeasureType.SingleTest))
        {
            int height = 24;
            Color background = ReportColors.AutoScriptMeasureTypeHeaderColor;
            bool isAutoScript = true;

            AppendMeasureTypeHeader(MeasureType.SingleTest, height, background, isAutoScript);

            // Flags are computed from this script's measures only, so the last group is chosen per
            // script.
            bool hasContinuity = HasContinuityMeasures(automaticScript.MeasureResults);
            bool hasInsulation = HasInsulationMeasures(automaticScript.MeasureResults);
            bool hasDielectric = HasDielectricMeasures(automaticScript.MeasureResults);
            bool hasRCD = HasRCDMeasures(automaticScript.MeasureResults);
            bool hasImpedance = HasImpedanceMeasures(automaticScript.MeasureResults);
            bool hasPower = HasPowerMeasures(automaticScript.MeasureResults);
            bool hasPowerAndLeakage = HasPowerAndLeakage(automaticScript.MeasureResults);
            bool hasLeakage = HasLeakageMeasures(automaticScript.MeasureResults);
            bool hasTouchLeakage = HasTouchLeakageMeasures(automaticScript.MeasureResults);
            bool hasDischarge = HasDischargeMeasures(automaticScript.MeasureResults);
            bool hasPhaseRotation = HasPhaseRotation(automaticScript.MeasureResults);

            // Chosen the same way as in the top-level section: the first match, scanning from
            // phase rotation down to continuity, is the group rendered last.
            string temp = string.Empty;

            if (hasPhaseRotation)
            {
                temp = "PhaseRotation";

            }
            else if (hasDischarge)
            {
                temp = "Discharge";
            }
            else if (hasTouchLeakage)
            {
                temp = "TouchLeakage";
            }
            else if (hasLeakage)
            {
                temp = "Leakage";
            }
            else if (hasPowerAndLeakage)
            {
                temp = "PowerAndLeakage";
            }
            else if (hasPower)
            {
                temp = "Power";
            }
            else if (hasImpedance)
            {
                temp = "Impedance";
            }
            else if (hasRCD)
            {
                temp = "RCD";
            }
            else if (hasDielectric)
            {
                temp = "Dielectric";
            }
            else if (hasInsulation)
            {
                temp = "Insulation";
            }
            else if (hasContinuity)
            {
                temp = "Continuity";
            }

            // Only the group named by temp skips its trailing blank paragraph. Empty groups still
            // add one each.
            AppendContinuityResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "Continuity");
            AppendInsulationResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "Insulation");
            AppendDielectricResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "Dielectric");
            AppendRCDResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "RCD");
            AppendImpedanceResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "Impedance");
            AppendPowerResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "Power");
            AppendPowerAndLeakageResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "PowerAndLeakage");
            AppendLeakageResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "Leakage");
            AppendTouchLeakageResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "TouchLeakage");
            AppendDischargeResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "Discharge");
            AppendPhaseRotationResults(automaticScript.MeasureResults, automaticScript.Name, isLast: temp == "PhaseRotation");

        }
    }

    /// <summary>
    /// Besides the title and results, this adds a paragraph with 10 spacing after the inspections,
    /// which the top-level overload does not do. When a script has inspections, this paragraph
    /// separates its block from the next banner.
    /// </summary>
    void AppendVisualInspections(AutomaticScriptResult automaticScript)
    {
        var measures = automaticScript.MeasureResults;
        var scriptName = automaticScript.Name;

        const int height = 24;
        var background = ReportColors.AutoScriptMeasureTypeHeaderColor;
        const bool isAutoScript = true;

        if (measures.Any(m => m.Type == MeasureType.VisualInspection))
        {
            AppendMeasureTypeHeader(MeasureType.VisualInspection, height, background, isAutoScript);
            AppendVisualInspectionResults(measures, scriptName);
            AppendEmptyLineWithSpacingAfter();
        }
    }

    /// <summary>
    /// An empty paragraph with zero spacing after, used between groups and after titles.
    /// </summary>
    void AppendEmptyLineWithoutSpacing()
    {
        resultDocument!.InsertParagraph().SpacingAfter(0);
    }

    /// <summary>
    /// An empty paragraph with 10 spacing after, used before section titles.
    /// </summary>
    void AppendEmptyLineWithSpacingAfter()
    {
        resultDocument!.InsertParagraph().SpacingAfter(10);
    }

    /// <summary>
    /// Opens the saved file through the shell, so the operating system picks the application
    /// associated with the file's extension. If the file does not exist, nothing happens.
    /// </summary>
    void OpenReport(string filePath)
    {
        if (File.Exists(filePath))
        {
            try
            {
                // UseShellExecute is needed to start a document rather than an executable.
                var psi = new ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                };

                System.Diagnostics.Process.Start(psi);
            }
            catch (Exception e)
            {
                // Only the exception message is written to the console; the caller is not
                // notified.
                Console.WriteLine("Failed to open file: " + e.Message);
            }
        }
    }
}
