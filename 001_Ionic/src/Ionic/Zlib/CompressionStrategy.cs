/*
 * Strategy options Default, Filtered and HuffmanOnly, with Default as zero.
 */
namespace Ionic.Zlib {
    public enum CompressionStrategy {
        Default,
        Filtered,
        HuffmanOnly
    }
}
