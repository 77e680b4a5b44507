// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
namespace Xceed.Document.NET;

public enum Alignment { left, center, right }

public enum VerticalAlignment { Center }

public enum UnderlineStyle { none }

public enum Script { subscript }

public enum CapsStyle { caps }

public enum BorderStyle { Tcbs_none, Tcbs_single }

/// <summary>
/// Border widths: one and two are OOXML sz 2 and 4 (eighths of a point).
/// </summary>
public enum BorderSize { one, two }

public enum TableBorderType { InsideH, InsideV, Left, Right, Top, Bottom }

public enum AutoFit { Contents }

/// <summary>
/// Remote: the inserted document keeps its own formatting.
/// </summary>
public enum MergingMode { Remote }

public enum Orientation { Portrait, Landscape }
