/*
 * Converts an AutomaticScript to a sequence-definition JSON tree and back, using System.Text.Json
 * nodes. FillWith writes a header plus a step array that opens with an empty Start node and closes
 * with an End node; image and visual-inspection payloads go out through caller-supplied
 * persisters, and only their generated file names are stored. ParseAutomaticScript reverses this:
 * it drops the first and last array entries, picks each step's kind from its header's File Type
 * and Function Name, and reads the auto-save and auto-print flags from the End node. Both
 * directions keep their callbacks and a file-name counter in static fields, so each call replaces
 * what the previous call stored.
 */
using Common;
using Common.Helpers;
using Common.Logging;
using Domain.Models.AutomaticScripts;
using Domain.Models.SingleTests;
using Domain.Models.VisualInspections;
using Infrastructure.Helpers;
using Infrastructure.Languages;
using Infrastructure.Mappers.VisualInspections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.AutomaticScripts;

public static class AutomaticScriptExtensions
{
    /// <summary>
    /// These key and value strings define the file format, and both the writer and the reader use
    /// them, so renaming one changes what is written and what can be read back.
    /// </summary>
    private const string HeaderKey = "Header";
    private const string ScriptNameKey = "Sequence Name";
    private const string ScriptDescriptionKey = "Description";
    private const string StepsArrayKey = "Test Section List";

    /// <summary>
    /// Ordinary step headers carry notes under this key, but visual-inspection headers move them to
    /// the Description key instead.
    /// </summary>
    private const string NoteKey = "Note";

    private const string SettingsKey = "Settings";

    private const string FileTypeKey = "File Type";
    private const string TestFileTypeName = "Test";
    private const string ActionFileTypeName = "Action";
    private const string VisualInspectionFileTypeName = "Visual Inspection";

    private const string ActionsArrayKey = "Actions";
    private const string ActionNameKey = "Action Name";
    private const string FunctionNameKey = "Function Name";

    /// <summary>
    /// Run Test and Loop are the only action names that RemoveUnrelatedActionIfAnyWithin keeps
    /// inside a visual-inspection step.
    /// </summary>
    public const string RunTestActionName = "Run Test";
    private const string SaveScriptActionName = "Save Sequence";
    private const string PrintScriptActionName = "Print Sequence";
    private const string DisplayMessageActionName = "Display Message";
    private const string MessageKey = "Message";
    private const string DisplayImageActionName = "Display Image";
    private const string ImageKey = "Image";

    private const string DisplayDurationKey = "Duration";
    /// <summary>
    /// Stored in place of a duration when the message or image has no time limit; GetDuration
    /// treats only this exact text as "no duration".
    /// </summary>
    private const string PermanentDisplay = "-1";

    public const string LoopActionName = "Loop";
    private const string TestExecutionCountKey = "Iterations";

    private const string VisualInspectionActionName = "Visual Inspection";

    /// <summary>
    /// Set by FillWith and used by PersistImageAndReturnTheName; it receives each image step
    /// together with the generated file name.
    /// </summary>
    private static Action<ImageStep, string> ImagePersister;
    /// <summary>
    /// Set by FillWith and used for every visual-inspection step; it defaults to null when the
    /// caller passes no persister.
    /// </summary>
    private static Action<VisualInspection, string> VisualInspectionPersister;
    /// <summary>
    /// Reset to zero at the start of each FillWith call, so visual-inspection file numbering
    /// restarts at 001 for every script that is written.
    /// </summary>
    private static int VisualInspectionCounter;
    /// <summary>
    /// Set by ParseAutomaticScript; it maps a stored image name to a path and an image type.
    /// </summary>
    private static Func<string, (string, ImageType)> ImageReader;

    public static void FillWith(this JsonObject rootNode, AutomaticScript script, Action<ImageStep, string> imagePersister,
                                Action<VisualInspection, string> visualInspectionPersister = default)
    {
        // The callbacks and the counter are stored before anything is written, because the step
        // builders below read them from static fields rather than taking them as parameters.
        ImagePersister = imagePersister;
        VisualInspectionPersister = visualInspectionPersister;
        VisualInspectionCounter = 0;
        FillHeader(rootNode, script);
        FillSteps(rootNode, script);
    }

    private static void FillHeader(JsonObject rootNode, AutomaticScript script)
    {
        JsonObject headerNode = new()
        {
            [ScriptNameKey] = script.Name,
            [ScriptDescriptionKey] = script.Description,
            ["Profile Required"] = string.Empty,
            [FileTypeKey] = "Sequence Definition",
            ["Number of Tests"] = GetTotalStepCount(script)
        };
        rootNode[HeaderKey] = headerNode;
    }

    /// <summary>
    /// The two extra entries are the Start and End nodes that FillSteps adds around the real steps;
    /// for example, a script with 3 steps reports 5.
    /// </summary>
    private static int GetTotalStepCount(AutomaticScript script) =>
        script.Steps.Count() + 2;

    private static void FillSteps(JsonObject rootNode, AutomaticScript script)
    {
        JsonArray stepsNode = new();
        // The order matters: the reader slices off the first and last array entries and reads the
        // flags from the last one, so real steps must sit strictly between Start and End.
        AddStartNode(stepsNode);
        AddActualStepsNodes(stepsNode, script);
        AddEndNode(script, stepsNode);
        rootNode[StepsArrayKey] = stepsNode;
    }

    private static void AddStartNode(JsonArray stepsNode) => stepsNode.Add(CreateEmptyStartNode());

    private static void AddEndNode(AutomaticScript script, JsonArray stepsNode) =>
        stepsNode.Add(CreateEndNode(script));

    private static void AddActualStepsNodes(JsonArray stepsNode, AutomaticScript script)
    {
        foreach (JsonObject step in CreateActualStepsNodes(script))
            stepsNode.Add(step);
    }

    private static IEnumerable<JsonObject> CreateActualStepsNodes(AutomaticScript script)
    {
        List<JsonObject> stepNodes = new();
        foreach (AutomaticScriptStep step in script.Steps)
        {
            JsonObject stepNode = CreateStepNodeFrom(step);
            stepNodes.Add(stepNode);
        }

        return stepNodes;
    }

    private static JsonObject CreateStepNodeFrom(AutomaticScriptStep step)
    {
        // Every step node has a Header (function name, file type, notes) and an Actions array
        // holding exactly one top-level action, which matches the Single() call used when parsing.
        JsonObject node = new()
        {
            [HeaderKey] = new JsonObject
            {
                [FunctionNameKey] = GetStepNameFor(step),
                [FileTypeKey] = GetStepTypeFor(step),
                [NoteKey] = step.Notes
            },
            [ActionsArrayKey] = CreateActionsNodeFrom(step)
        };
        // Visual-inspection headers get extra fields after the generic header has been built,
        // including a file name taken from the persister call.
        if (IsVisualInspectionStep(step))
            CompleteHeaderWithVisualInspectionInfo(step.GetStep<VisualInspection>(), node);

        return node;
    }

    private static bool IsVisualInspectionStep(AutomaticScriptStep step) =>
        step.Type == StepType.VisualInspection;

    private static void CompleteHeaderWithVisualInspectionInfo(VisualInspection inspection, JsonObject stepNode)
    {
        // The inspection is persisted while its header is being written, so every
        // visual-inspection step triggers one VisualInspectionPersister call and one counter
        // increment.
        stepNode[HeaderKey]["Visual Inspection Name"] = inspection.Name;
        stepNode[HeaderKey]["File Name"] = PersistVisualInspectionAndReturnTheName(inspection);
        ReplaceNoteEntryKeyByDescriptionKeyInHeader(stepNode);
    }

    private static void ReplaceNoteEntryKeyByDescriptionKeyInHeader(JsonObject stepNode)
    {
        // The note text is copied to Description and the Note entry is then removed;
        // GetNotesForVisualInspectionIn reads Description for this reason.
        stepNode[HeaderKey][ScriptDescriptionKey] = stepNode[HeaderKey][NoteKey].ToString();
        stepNode[HeaderKey].AsObject().Remove(NoteKey);
    }

    private static string PersistVisualInspectionAndReturnTheName(VisualInspection inspection)
    {
        string inspectionFileName = GetUniqueVisualInspectionName(inspection);
        VisualInspectionPersister(inspection, inspectionFileName);
        return inspectionFileName;
    }

    /// <summary>
    /// The counter is incremented before formatting with three-digit padding, so successive
    /// inspections produce VIN_001.json, VIN_002.json and so on; a thousandth inspection would
    /// produce VIN_1000.json.
    /// </summary>
    private static string GetUniqueVisualInspectionName(VisualInspection inspection) =>
        $"VIN_{++VisualInspectionCounter:000}.json";

    private static JsonArray CreateActionsNodeFrom(AutomaticScriptStep step)
    {
        JsonObject action = CreateSingleActionNodeFrom(step);
        return new JsonArray(action);
    }

    /// <summary>
    /// Single tests and visual inspections become Run Test actions, which are possibly wrapped in a
    /// Loop, while messages and images become Display actions; any other step type throws.
    /// </summary>
    private static JsonObject CreateSingleActionNodeFrom(AutomaticScriptStep step) => step.Type switch
    {
        StepType.SingleTest => CreateActionNodeWithSingleTestFrom(step),
        StepType.Message => CreateActionNodeWithMessageFrom(step.GetStep<MessageStep>()),
        StepType.Image => CreateActionNodeWithImageAndPersistItFrom(step.GetStep<ImageStep>()),
        StepType.VisualInspection => CreateActionNodeWithVisualInspectionFrom(step),
        _ => throw new InvalidOperationException($"Invalid step type '{step.Type}'.")
    };

    private static JsonObject CreateActionNodeWithMessageFrom(MessageStep messageStep) =>
        new()
        {
            [ActionNameKey] = DisplayMessageActionName,
            [SettingsKey] = new JsonObject
            {
                [MessageKey] = messageStep.Message,
                [DisplayDurationKey] = GetFormattedDisplayDuration(messageStep.Duration)
            }
        };

    /// <summary>
    /// A missing duration is written as "-1", which GetDuration maps back to Nothing. Durations are
    /// written as total seconds, e.g. 1.5 for 1500 ms, in the invariant culture that GetDuration
    /// reads back.
    /// </summary>
    private static string GetFormattedDisplayDuration(Maybe<TimeSpan> duration) =>
        (duration.HasValue ? duration.Value.TotalSeconds.ToString(CultureInfo.InvariantCulture) : PermanentDisplay).ToString();

    private static JsonObject CreateActionNodeWithSingleTestFrom(AutomaticScriptStep step)
    {
        JsonObject singleTestAction = new()
        {
            [ActionNameKey] = RunTestActionName,
            [SettingsKey] = GetSingleTestSettingsNodeFor(step)
        };
        // Only counts above 1 are wrapped. For example, a count of 3 produces a Loop action with
        // Iterations "3" whose Actions array holds the Run Test action, while a count of 1 or less
        // produces the plain Run Test action.
        if (step.ExecutionCount > 1)
            singleTestAction = CreateLoopActionNodeAround(singleTestAction, step.ExecutionCount);

        return singleTestAction;
    }

    private static JsonObject CreateLoopActionNodeAround(JsonObject singleTestAction, int executionCount)
    {
        // The iteration count is written as a string, and the reader converts it back with ToInt
        // and clamps it to the range 1 to 100.
        JsonObject loopAction = new()
        {
            [ActionNameKey] = LoopActionName,
            [SettingsKey] = new JsonObject { [TestExecutionCountKey] = executionCount.ToString() },
            [ActionsArrayKey] = new JsonArray(singleTestAction)
        };
        return loopAction;
    }

    private static JsonObject GetSingleTestSettingsNodeFor(AutomaticScriptStep step)
    {
        JsonObject node = new();
        // SingleTestStepExtensions.FillWith fills the node, and the whole node becomes this
        // action's Settings.
        SingleTestStepExtensions.FillWith(node, step);
        return node;
    }

    private static JsonObject CreateActionNodeWithImageAndPersistItFrom(ImageStep imageStep)
    {
        string imageName = PersistImageAndReturnTheName(imageStep);
        return CreateImageActionNodeFrom(imageStep, imageName);
    }

    private static string PersistImageAndReturnTheName(ImageStep imageStep)
    {
        // The name is generated and then handed to the persister, so the JSON only holds a
        // reference to the image that was stored elsewhere.
        string imageName = GetUniqueImageName(imageStep.ImageType);
        ImagePersister(imageStep, imageName);
        return imageName;
    }

    private static string GetUniqueImageName(ImageType imageType)
    {
        // A fresh GUID per image keeps names from colliding within one script; the image type only
        // chooses the extension, for example a Png image gives "<guid>.png".
        Guid uniqueId = Guid.NewGuid();
        string fileExtension = GetFileExtension(imageType);
        return $"{uniqueId}{fileExtension}";
    }

    /// <summary>
    /// Unsupported image types throw here, before ImagePersister is called, so nothing is persisted
    /// for those steps.
    /// </summary>
    private static string GetFileExtension(ImageType imageType) => imageType switch
    {
        ImageType.Png => ".png",
        ImageType.Jpeg => ".jpeg",
        ImageType.Jpg => ".jpg",
        ImageType.Bmp => ".bmp",
        _ => throw new InvalidOperationException($"Image type '{imageType}' not supported.")
    };

    private static JsonObject CreateImageActionNodeFrom(ImageStep imageStep, string imageName) =>
        new()
        {
            [ActionNameKey] = DisplayImageActionName,
            [SettingsKey] = new JsonObject
            {
                [ImageKey] = imageName,
                [DisplayDurationKey] = GetFormattedDisplayDuration(imageStep.Duration)
            }
        };

    private static JsonObject CreateActionNodeWithVisualInspectionFrom(AutomaticScriptStep step)
    {
        VisualInspection inspection = step.GetStep<VisualInspection>();
        // Visual inspections are written with the same Run Test and optional Loop shape as single
        // tests; only the Settings content differs.
        JsonObject singleTestAction = new()
        {
            [ActionNameKey] = RunTestActionName,
            [SettingsKey] = GetVisualInspectionSettingsNodeFor(inspection)
        };
        if (step.ExecutionCount > 1)
            singleTestAction = CreateLoopActionNodeAround(singleTestAction, step.ExecutionCount);

        return singleTestAction;
    }

    private static JsonNode GetVisualInspectionSettingsNodeFor(VisualInspection inspection)
    {
        JsonObject node = new();
        // VisualInspectionExtensions.FillWith builds a full inspection object in a scratch node,
        // and only its Settings child is kept.
        VisualInspectionExtensions.FillWith(node, inspection);
        // The child is deep-cloned because a JsonNode can belong to only one parent; the clone can
        // then be attached to the action node without detaching it from the scratch node.
        return node[SettingsKey].DeepClone();
    }

    private static string GetStepNameFor(AutomaticScriptStep step) =>
        step.Type switch
        {
            StepType.SingleTest => GetSingleTestNameFor(step.SingleTestType.Value),
            StepType.Message => DisplayMessageActionName,
            StepType.Image => DisplayImageActionName,
            StepType.VisualInspection => VisualInspectionActionName,
            _ => throw new InvalidOperationException($"Getting step name not supported for '{step.Type}'.")
        };

    private static string GetSingleTestNameFor(SingleTestType type) => type.ToNormalized();

    /// <summary>
    /// The File Type written here is the first key GetStepType matches on when reading: Test,
    /// Action or Visual Inspection.
    /// </summary>
    private static string GetStepTypeFor(AutomaticScriptStep step) =>
        step.Type switch
        {
            StepType.SingleTest => TestFileTypeName,
            StepType.Image or StepType.Message => ActionFileTypeName,
            StepType.VisualInspection => VisualInspectionFileTypeName,
            _ => throw new InvalidOperationException("Supports only single test, message, image and visual inspection step types.")
        };

    /// <summary>
    /// The Start node has no actions and is skipped when parsing, so its content is never read
    /// back.
    /// </summary>
    private static JsonObject CreateEmptyStartNode() =>
        new()
        {
            [HeaderKey] = new JsonObject
            {
                [FunctionNameKey] = "Start",
                [FileTypeKey] = TestFileTypeName,
                [NoteKey] = string.Empty,
            },
            [ActionsArrayKey] = new JsonArray()
        };

    private static JsonObject CreateEndNode(AutomaticScript script)
    {
        JsonArray endAction = CreateEndStepActionsNode(script);
        return new JsonObject
        {
            [HeaderKey] = new JsonObject
            {
                [FunctionNameKey] = "End",
                [FileTypeKey] = TestFileTypeName,
                [NoteKey] = string.Empty,
            },
            [ActionsArrayKey] = endAction
        };
    }

    /// <summary>
    /// Save is added before Print when enabled; the reader looks for either one anywhere in the End
    /// node's actions, so their order is not significant.
    /// </summary>
    private static JsonArray CreateEndStepActionsNode(AutomaticScript script)
    {
        JsonArray endActionNodes = new();
        AddAutoSaveActionIfEnabled(script, endActionNodes);
        AddAutoPrintActionIfEnabled(script, endActionNodes);
        return endActionNodes;
    }

    private static void AddAutoSaveActionIfEnabled(AutomaticScript script, JsonArray actions)
    {
        if (!script.AutoSaveResults)
            return;

        JsonObject saveActionNode = new() { [ActionNameKey] = SaveScriptActionName };
        actions.Add(saveActionNode);
    }

    private static void AddAutoPrintActionIfEnabled(AutomaticScript script, JsonArray actions)
    {
        if (!script.AutoPrintResults)
            return;

        JsonObject printActionNode = new() { [ActionNameKey] = PrintScriptActionName };
        actions.Add(printActionNode);
    }

    public static AutomaticScript ParseAutomaticScript(this JsonObject rootNode, Func<string, (string, ImageType)> imageReader)
    {
        // The image reader is stored statically before the steps are parsed, because
        // ParseImageStep reaches it through ReadBase64Image.
        ImageReader = imageReader;
        string name = GetScriptName(rootNode);
        string description = GetDescription(rootNode);
        JsonArray stepsNodes = GetStepsNodesIn(rootNode);

        IEnumerable<AutomaticScriptStep> steps = ParseSteps(stepsNodes);
        // The auto-save and auto-print flags come from the last step node, which is assumed to be
        // the End node written by CreateEndNode.
        return new AutomaticScript(name, description, steps)
        {
            AutoSaveResults = IsAutoSaveEnabled(stepsNodes),
            AutoPrintResults = IsAutoPrintEnabled(stepsNodes)
        };
    }

    private static string GetScriptName(JsonObject rootNode) => GetHeaderValue(ScriptNameKey, rootNode);

    private static string GetDescription(JsonObject rootNode) => GetHeaderValue(ScriptDescriptionKey, rootNode);

    private static string GetHeaderValue(string key, JsonObject node) =>
        node[HeaderKey][key].ToString();

    /// <summary>
    /// The null-forgiving operator only silences the compiler; a missing Test Section List array
    /// still fails at AsArray.
    /// </summary>
    private static JsonArray GetStepsNodesIn(JsonObject rootNode) => rootNode[StepsArrayKey]!.AsArray();

    private static IEnumerable<AutomaticScriptStep> ParseSteps(JsonArray stepsNodes)
    {
        // The cast throws InvalidCastException if any middle entry is not a JSON object.
        JsonNode[] nodes = ExcludeStartAndEndNodesFrom(stepsNodes);
        List<AutomaticScriptStep> steps = new();
        foreach (JsonObject node in nodes.Cast<JsonObject>())
        {
            AutomaticScriptStep step = ParseStep(node);
            steps.Add(step);
        }

        return steps;
    }

    private static AutomaticScriptStep ParseStep(JsonObject stepNode) =>
        GetStepType(stepNode) switch
        {
            StepType.SingleTest => ParseSingleTestStep(stepNode),
            StepType.Message => ParseMessageStep(stepNode),
            StepType.Image => ParseImageStep(stepNode),
            StepType.VisualInspection => ParseVisualInspectionStep(stepNode),
            var stepType => throw new InvalidOperationException($"Invalid step type '{stepType}'.")
        };

    private static AutomaticScriptStep ParseSingleTestStep(JsonObject stepNode) =>
        SingleTestStepExtensions.ParseSingleTestStep(stepNode);

    /// <summary>
    /// The file type is matched first. A Test or Visual Inspection type is enough on its own, an
    /// Action type also needs the name Display Message or Display Image, and any other pair throws.
    /// </summary>
    private static StepType GetStepType(JsonObject stepNode)
    {
        (string typeName, string name) = GetStepTypeAndName(stepNode);
        return (typeName, name) switch
        {
            (TestFileTypeName, _) => StepType.SingleTest,
            (ActionFileTypeName, DisplayMessageActionName) => StepType.Message,
            (ActionFileTypeName, DisplayImageActionName) => StepType.Image,
            (VisualInspectionFileTypeName, _) => StepType.VisualInspection,
            var stepTypeAndName => throw new InvalidOperationException($"Invalid step type and/or name {stepTypeAndName}'.")
        };
    }

    private static AutomaticScriptStep ParseMessageStep(JsonObject stepNode)
    {
        string notes = GetNotesIn(stepNode);
        return AutomaticScriptStep<MessageStep>.FromMessage(ParseMessageSettings(stepNode), notes);
    }

    private static MessageStep ParseMessageSettings(JsonObject stepNode)
    {
        JsonObject actionNode = GetSingleActionNodeIn(stepNode);
        string message = GetMessageOrDefault(actionNode);
        Maybe<TimeSpan> duration = GetDuration(actionNode);
        return new MessageStep(message, duration);
    }

    private static string GetNotesIn(JsonObject node) => GetHeaderValue(NoteKey, node);

    private static string GetMessageOrDefault(JsonNode actionNode)
    {
        string message = actionNode[SettingsKey][MessageKey].ToString();
        // An empty or whitespace-only message is replaced by the localized Undefined text, so a
        // parsed MessageStep always carries some text.
        return string.IsNullOrWhiteSpace(message) ? Resources.Undefined : message;
    }

    private static Maybe<TimeSpan> GetDuration(JsonObject actionNode)
    {
        Log.Trace("Getting duration from step node.");
        string durationInSeconds = actionNode[SettingsKey][DisplayDurationKey].ToString();

        // Only the literal "-1" maps to Nothing; any other text is parsed as invariant-culture
        // seconds, so "2.5" becomes 2500 ms, and text that is not a number makes double.Parse
        // throw.
        return durationInSeconds == PermanentDisplay ? Maybe<TimeSpan>.Nothing :
            TimeSpan.FromSeconds(double.Parse(durationInSeconds.ToString(), CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Single() throws when the Actions array is empty or holds more than one action, so callers
    /// accept only steps with exactly one action.
    /// </summary>
    private static JsonObject GetSingleActionNodeIn(JsonObject stepNode) =>
        stepNode[ActionsArrayKey].AsArray().Single().AsObject();

    private static (string type, string name) GetStepTypeAndName(JsonObject stepNode)
    {
        string type = stepNode[HeaderKey][FileTypeKey].ToString();
        string name = stepNode[HeaderKey][FunctionNameKey].ToString();
        return (type, name);
    }

    /// <summary>
    /// The array is copied and then sliced to drop the Start and End entries. Two entries give an
    /// empty result, while fewer than two make the range invalid and throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    private static JsonNode[] ExcludeStartAndEndNodesFrom(JsonArray stepsNodes) =>
        stepsNodes.ToArray()[1..^1];

    private static AutomaticScriptStep ParseImageStep(JsonObject stepNode)
    {
        string notes = GetNotesIn(stepNode);
        return AutomaticScriptStep<ImageStep>.FromImage(ParseImageSettingsAndLoadImage(stepNode), notes);
    }

    private static ImageStep ParseImageSettingsAndLoadImage(JsonObject stepNode)
    {
        JsonObject actionNode = GetSingleActionNodeIn(stepNode);
        (string imagePath, ImageType imageType) = ReadBase64Image(actionNode);
        Maybe<TimeSpan> duration = GetDuration(actionNode);
        return new ImageStep(imagePath, imageType, duration);
    }

    private static (string imagePath, ImageType imageType) ReadBase64Image(JsonObject actionNode)
    {
        // The stored value is the file name that the writer generated; ImageReader turns it into
        // the path and type placed in the returned ImageStep.
        string imagePath = actionNode[SettingsKey][ImageKey].ToString();
        (string savePath, ImageType imageType) = ImageReader(imagePath);
        return (savePath, imageType);
    }

    private static AutomaticScriptStep ParseVisualInspectionStep(JsonObject stepNode)
    {
        string notes = GetNotesForVisualInspectionIn(stepNode);
        return CreateVisualInspectionStepFrom(stepNode, notes);
    }

    /// <summary>
    /// Visual-inspection headers keep their notes under Description because
    /// CompleteHeaderWithVisualInspectionInfo moved them there when writing.
    /// </summary>
    private static string GetNotesForVisualInspectionIn(JsonObject stepNode) =>
        GetHeaderValue(ScriptDescriptionKey, stepNode);

    private static AutomaticScriptStep CreateVisualInspectionStepFrom(JsonObject stepNode, string stepNotes)
    {
        // The step node is trimmed in place so that the following Single() call sees only the Run
        // Test or Loop action.
        stepNode = RemoveUnrelatedActionIfAnyWithin(stepNode);
        JsonObject actionNode = GetSingleActionNodeIn(stepNode);
        // The header is cloned because it still belongs to stepNode and is about to be attached to
        // a new JsonObject.
        return CreateSingleTestStepFor(stepNode[HeaderKey].DeepClone(), actionNode, stepNotes);
    }

    private static AutomaticScriptStep CreateSingleTestStepFor(JsonNode headerNode, JsonObject actionNode, string stepNotes)
    {
        VisualInspection inspection = ParseVisualInspectionSettings(headerNode, actionNode);
        int executionCount = GetVisualInspectionExecutionCount(actionNode);
        return AutomaticScriptStep<VisualInspection>.FromVisualInspection(inspection, executionCount, stepNotes);
    }

    /// <summary>
    /// A standalone Header-plus-Settings object is rebuilt, the same shape the writer took Settings
    /// from, and then handed to ParseVisualInspection.
    /// </summary>
    private static VisualInspection ParseVisualInspectionSettings(JsonNode headerNode, JsonObject actionNode)
    {
        JsonNode settingsNode = GetVisualInspectionSettingsInAction(actionNode);
        return new JsonObject
        {
            [HeaderKey] = headerNode,
            [SettingsKey] = settingsNode.DeepClone()
        }.ParseVisualInspection();
    }

    private static JsonNode GetVisualInspectionSettingsInAction(JsonObject actionNode)
    {
        // Loop actions are unwrapped recursively: a Loop holding a Run Test resolves to the Run
        // Test's Settings, and nested Loops are followed until a non-Loop action is reached.
        if (ContainsLoopAction(actionNode))
            return GetVisualInspectionSettingsInStep(actionNode);
        else
            return actionNode[SettingsKey].AsObject();
    }

    private static JsonNode GetVisualInspectionSettingsInStep(JsonObject stepNode) =>
        GetVisualInspectionSettingsInAction(GetSingleActionNodeIn(stepNode));

    private static JsonObject RemoveUnrelatedActionIfAnyWithin(JsonObject stepNode)
    {
        // The matches are copied with ToArray before removal, because removing items from the
        // JsonArray while enumerating it directly would break the enumeration.
        foreach (JsonNode actionNode in stepNode[ActionsArrayKey].AsArray().Where(IsNotSinlgeTestAction).ToArray())
            stepNode[ActionsArrayKey].AsArray().Remove(actionNode);

        return stepNode;
    }

    private static bool IsNotSinlgeTestAction(JsonNode actionNode)
    {
        string actionName = actionNode[ActionNameKey].ToString();
        return !new[] { RunTestActionName, LoopActionName }.Contains(actionName);
    }

    /// <summary>
    /// Only the outermost action is checked, so a count comes from a Loop at the top of the step;
    /// otherwise the step runs once.
    /// </summary>
    private static int GetVisualInspectionExecutionCount(JsonObject actionNode)
    {
        if (IsLoopActionNode(actionNode))
            return GetClampedExecutionCount(actionNode);
        else
            return 1;
    }

    private static int GetClampedExecutionCount(JsonObject actionNode)
    {
        string count = actionNode[SettingsKey][TestExecutionCountKey].ToString();
        const int minCount = 1;
        const int maxCount = 100;
        // The converted count is clamped to the range 1 to 100; for example, an Iterations value
        // that converts to 250 becomes 100, and one that converts to 0 becomes 1.
        return Math.Clamp(count.ToInt(), minCount, maxCount);
    }

    private static bool IsAutoSaveEnabled(JsonArray stepsNodes) =>
        GetEndActionsNodesIn(stepsNodes).Any(IsAutoSaveNode);

    /// <summary>
    /// Last() throws InvalidOperationException on an empty step array.
    /// </summary>
    private static JsonArray GetEndActionsNodesIn(JsonArray stepsNodes) =>
        stepsNodes.Last()[ActionsArrayKey].AsArray();

    private static bool IsAutoPrintEnabled(JsonArray stepsNodes) =>
        GetEndActionsNodesIn(stepsNodes).Any(IsAutoPrintNode);

    private static bool IsAutoSaveNode(JsonNode actionNode) => ContainsActionName(SaveScriptActionName, actionNode);

    private static bool IsAutoPrintNode(JsonNode actionNode) => ContainsActionName(PrintScriptActionName, actionNode);

    /// <summary>
    /// The null-conditional handles actions that have no Action Name: they compare as null and
    /// never match.
    /// </summary>
    private static bool ContainsActionName(string actionName, JsonNode actionNode) =>
        actionNode[ActionNameKey]?.ToString() == actionName;

    private static bool IsLoopActionNode(JsonObject actionNode) => ContainsLoopAction(actionNode);

    private static bool ContainsLoopAction(JsonObject actionNode) => ContainsActionName(LoopActionName, actionNode);

    /// <summary>
    /// This overload has the same body as the JsonNode version; calls made with a JsonObject
    /// argument bind to it.
    /// </summary>
    private static bool ContainsActionName(string actionName, JsonObject actionNode) =>
        actionNode[ActionNameKey]?.ToString() == actionName;
}
