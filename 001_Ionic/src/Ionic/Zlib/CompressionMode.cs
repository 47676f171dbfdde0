/*
 * Selects compress or decompress as the direction of the work.
 */
namespace Ionic.Zlib {
    public enum CompressionMode {
        Compress,
        Decompress
    }
}
