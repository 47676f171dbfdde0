/*
 * Internal format choice among ZLIB, DEFLATE and GZIP, each given a distinct explicit value.
 */
namespace Ionic.Zlib {
    internal enum ZlibStreamFlavor {
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }
}
