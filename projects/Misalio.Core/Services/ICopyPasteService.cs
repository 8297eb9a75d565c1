/*
 * Reads and sets the clipboard text, which may be null.
 */
namespace Services
{
    public interface ICopyPasteService
    {
        string? Text { get; set; }
    }
}
