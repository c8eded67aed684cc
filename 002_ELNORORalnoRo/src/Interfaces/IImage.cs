/*
 * An image's read-only id and settable URL.
 */
namespace ELNORO.RalnoRo.Interfaces
{
    public interface IImage
    {
        string ImageId { get; }
        string ImageUrl { get; set; }
    }
}
