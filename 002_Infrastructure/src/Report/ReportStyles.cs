/*
 * Shared text formats for the Word report built with the Xceed document library. Each property
 * builds and returns a new Formatting on every read, so a caller can change the returned object
 * without affecting any other style. All styles use the same font family and a base size of 8.
 * Headers are sized up from that base and are mostly bold black text.
 */
using Xceed.Document.NET;
using Font = Xceed.Document.NET.Font;

namespace Infrastructure.Report;

public static class ReportStyles
{
    public static readonly Font DefaultFont = new("Calibri");
    /// <summary>
    /// Base size from which every style is derived. Changing it shifts all sizes together:
    /// TestedObjectHeader is FontSize + 6, which is 14 at the default of 8.
    /// </summary>
    private static int FontSize = 8;

    /// <summary>
    /// Plain black, non-underlined body text at the base size.
    /// </summary>
    public static Formatting DefaultParagraph
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Size = FontSize,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// Same settings as DefaultParagraph, with bold added.
    /// </summary>
    public static Formatting BoldParagraph
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// Base-size black text set as subscript and in capital letters.
    /// </summary>
    public static Formatting SubscriptParagraph
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Size = FontSize,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
                Script = Script.subscript,
                CapsStyle = CapsStyle.caps
            };
            return format;
        }
    }

    /// <summary>
    /// The largest style, bold at 8 + 6 = 14.
    /// </summary>
    public static Formatting TestedObjectHeader
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize + 6,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// Bold at 8 + 5 = 13 in white; AutoScriptTitleHeader has the same settings with black text.
    /// </summary>
    public static Formatting TitleHeader
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize + 5,
                FontColor = global::Xceed.Drawing.Color.White,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// Black counterpart of TitleHeader, bold at size 13.
    /// </summary>
    public static Formatting AutoScriptTitleHeader
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize + 5,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// White bold text at the base size; SingleTestTypeHeader is the same style in black.
    /// </summary>
    public static Formatting SingleTestHeader
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize,
                FontColor = global::Xceed.Drawing.Color.White,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    public static Formatting SingleTestTypeHeader
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// Takes its color from ReportColors.CommentRowSecondColor instead of black; AutoScriptName has
    /// exactly the same settings.
    /// </summary>
    public static Formatting AutomaticScriptAsPrefixFormatting
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize,
                FontColor = ReportColors.CommentRowSecondColor,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// Bold black text at 8 + 2 = 10.
    /// </summary>
    public static Formatting AutoScriptNameHeader
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize + 2,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    public static Formatting AutoScriptName
    {
        get
        {
            Formatting format = new()
            {
                UnderlineStyle = UnderlineStyle.none,
                Bold = true,
                Size = FontSize,
                FontColor = ReportColors.CommentRowSecondColor,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }

    /// <summary>
    /// Unlike the other styles, this one sets no UnderlineStyle, so it keeps whatever default the
    /// Formatting object has.
    /// </summary>
    public static Formatting ResultHeader
    {
        get
        {
            Formatting format = new()
            {
                Bold = true,
                Size = FontSize,
                FontColor = global::Xceed.Drawing.Color.Black,
                FontFamily = DefaultFont,
            };
            return format;
        }
    }
}
