/*
 * Pairs a success flag with the text read; the content starts as an empty string.
 */
namespace BraviRa.Objects.Models.Entities;

public class ReadFileResult
{
    public bool Success { get; set; }
    
    public string FileContent { get; set; } = string.Empty;
}
