using Domain.Models.AutomaticScripts;

namespace Infrastructure.Mappers.AutomaticScripts;

/// <summary>
/// Image facts shared by the device reader and the importer: the image used when a step names
/// none, and the image type implied by a file name.
/// </summary>
internal static class AutomaticScriptImageHelper
{
    /// <summary>
    /// A single white pixel, so a step without an image still carries a valid picture.
    /// </summary>
    private const string DefaultImageBase64 =
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC";

    public static (string base64, ImageType type) GetDefaultImage() => (DefaultImageBase64, ImageType.Png);

    /// <summary>
    /// The type follows the file extension, case-insensitively; any other extension is rejected.
    /// </summary>
    public static ImageType GetImageType(string imageName) => Path.GetExtension(imageName).ToLowerInvariant() switch
    {
        ".png" => ImageType.Png,
        ".jpg" => ImageType.Jpg,
        ".jpeg" => ImageType.Jpeg,
        ".bmp" => ImageType.Bmp,
        _ => throw new InvalidOperationException($"Image '{imageName}' has an unsupported type.")
    };
}
