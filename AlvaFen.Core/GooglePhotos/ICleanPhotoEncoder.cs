/*
 * Contract that encodes source image bytes into a CleanPhoto; the token is required and has no
 * default.
 */
namespace AlvaFen.Core.GooglePhotos;

public interface ICleanPhotoEncoder
{
    Task<CleanPhoto> EncodeAsync(byte[] source, CancellationToken token);
}
