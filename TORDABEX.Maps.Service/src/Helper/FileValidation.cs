namespace TORDABEX.Maps.Service.Helper;

/// <summary>
/// Takes an uploaded map background only as one of the image types a map can show, and gives its
/// extension for the stored file's name.
/// </summary>
public static class FileValidation
{
    private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp" };

    public static bool IsFileValid(IFormFile file, out string? extension)
    {
        extension = Path.GetExtension(file.FileName).ToLowerInvariant();
        return ImageExtensions.Contains(extension);
    }
}
